using UnityEngine;

public class StayAtMiddle : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Pins the object to its parent's x/z each frame, keeping local height.
        transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
    }
}
