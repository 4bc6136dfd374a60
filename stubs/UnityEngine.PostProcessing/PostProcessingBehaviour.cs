// Stand-in for Unity's Post Processing Stack v1 (UnityEngine.PostProcessing): keeps the effect switches, draws nothing.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile = new PostProcessingProfile();
    }

    public class PostProcessingProfile
    {
        public PostProcessingModel motionBlur = new PostProcessingModel();
        public PostProcessingModel antialiasing = new PostProcessingModel();
    }

    public class PostProcessingModel
    {
        public bool enabled;
    }
}
