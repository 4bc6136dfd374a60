// Stand-in for PaperPlaneTools' RateBox rate-the-app dialog: prints its texts instead of showing them.
namespace PaperPlaneTools
{
    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();

        public void Show(string title, string message, string rateButton, string postponeButton, string rejectButton)
        {
            UnityEngine.Debug.Log("RateBox: " + title + " - " + message + " [" + rateButton + "] [" + postponeButton + "] [" + rejectButton + "]");
        }
    }
}
