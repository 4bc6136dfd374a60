using UnityEngine.UI;

/// <summary>
/// Each test fills the shared title texts and button grid and reports pass or fail through the
/// callback it was built with.
/// </summary>
public interface IParentalGateBehaviour
{
    /// <summary>
    /// All behaviours should customize the parental gate. Customizations can be random numbers 
    /// </summary>
    void SetParentalGate();

    void ButtonClick(Button sender);
}
