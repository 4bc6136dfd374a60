// Stand-in for Unity's UnityEngine.Light (engine not available here): keeps its values, lights nothing.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }
}
