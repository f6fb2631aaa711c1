// Stand-in for the Unity engine's navigation, rendering and scene parts, written from what src/ calls.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? destination;
        public void SetDestination(Vector3 target) => destination = target;
        // Walks straight there on x and z while enabled.
        internal void Move() {
            if (enabled && destination is Vector3 d)
                transform.position = Vector3.MoveTowards(transform.position, d with { y = transform.position.y }, speed * Time.deltaTime);
        }
    }

    public class NavMeshSurface : Component { public int builds; public void BuildNavMesh() => builds++; }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On, Off }
}

namespace UnityEngine.SceneManagement
{
    // The host registers each scene's builder; a load clears the scene at the end of the frame.
    public static class SceneManager
    {
        public static System.Collections.Generic.List<System.Action> scenes = new();
        public static int next = -1;
        public static void LoadScene(int sceneBuildIndex) => next = sceneBuildIndex;
    }
}
