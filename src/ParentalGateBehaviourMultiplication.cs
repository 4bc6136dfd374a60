/*
 * Builds a multiplication quiz for the parental gate on the first two rows of the button grid.
 * SetParentalGate draws a product divisible by its multiplier and shows the two factors in
 * operationTitle. It puts the product on one of six buttons and fills the rest with distinct wrong
 * numbers. A click goes through ButtonClick to CheckResult, which reports through the
 * constructor's callback whether the label equals the product. The product and factors stay in
 * fields between those calls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ParentalGateBehaviourMultiplication : IParentalGateBehaviour
{
    private Text mainTitle;
    private Text secondaryTitle;
    private Text operationTitle;

    private Action<bool> onCheckResultAction;

    private Transform[] buttonRows;

    private Button button1;
    private Button button2;
    private Button button3;
    private Button button4;
    private Button button5;
    private Button button6;
    private Button button7;
    private Button button8;
    private Button button9;
    private Button button10;
    private Button button11;
    private Button button12;

    private List<Button> buttons = new List<Button>();

    /// <summary>
    /// Collects wrong answers already chosen so none repeats; entries remain from earlier
    /// SetParentalGate calls on the same object.
    /// </summary>
    private System.Collections.ArrayList arrayOfNumbers = new System.Collections.ArrayList();

    private const int MIN_RANDOM_NUMBER = 4;
    private const int MAX_RANDOM_NUMBER = 10;
    private const int MIN_RANDOM_MULTIPLIER = 3;
    private const int MAX_RANDOM_MULTIPLIER = 4;

    private int randomNumber;
    private int firstOperand;
    private int secondOperand;

    public ParentalGateBehaviourMultiplication(Text mainTitle, Text secondaryTitle, Text operationTitle, Transform buttonGrid, Action<bool> onCheckResultAction)
    {
        this.mainTitle = mainTitle;
        this.secondaryTitle = secondaryTitle;
        this.operationTitle = operationTitle;
        this.onCheckResultAction = onCheckResultAction;
        buttonRows = buttonGrid.GetTransformsInChildrenOnly();  // Gets the all rows from the grid array.
        foreach (Transform row in buttonRows)
        {
            buttons.AddRange(row.GetComponentsInChildren<Button>(true));    // Add all the buttons under a row..
        }

        // Needs at least twelve buttons gathered row by row; with fewer, the indexing throws.
        button1 = buttons[0];
        button2 = buttons[1];
        button3 = buttons[2];
        button4 = buttons[3];
        button5 = buttons[4];
        button6 = buttons[5];
        button7 = buttons[6];
        button8 = buttons[7];
        button9 = buttons[8];
        button10 = buttons[9];
        button11 = buttons[10];
        button12 = buttons[11];
    }

    /// <summary>
    /// Set parental gate behaviour for multiplication.
    /// </summary>
    public void SetParentalGate()
    {
        if(buttonRows.Length < 4)
        {
            Debug.LogError("Parental gate should have 4 button rows. Error");
            return;
        }

        buttonRows[0].gameObject.SetActive(true);
        buttonRows[1].gameObject.SetActive(true);
        buttonRows[2].gameObject.SetActive(false);
        buttonRows[3].gameObject.SetActive(false);
        // Range(3, 4) excludes 4, so firstOperand is always 3, and the loop redraws until the
        // product is 6 or 9, giving secondOperand 2 or 3.
        firstOperand = UnityEngine.Random.Range(MIN_RANDOM_MULTIPLIER, MAX_RANDOM_MULTIPLIER);
        randomNumber = UnityEngine.Random.Range(MIN_RANDOM_NUMBER, MAX_RANDOM_NUMBER);
        while(randomNumber % firstOperand != 0)
        {
            firstOperand = UnityEngine.Random.Range(MIN_RANDOM_MULTIPLIER, MAX_RANDOM_MULTIPLIER);
            randomNumber = UnityEngine.Random.Range(MIN_RANDOM_NUMBER, MAX_RANDOM_NUMBER);
        }
        secondOperand = randomNumber / firstOperand;

        // With 3 and 2 the text is "3 x 2 = ?"; with 3 and 3 the else branch gives the same
        // string.
        if (firstOperand > secondOperand) {
            operationTitle.text = firstOperand + " x " + secondOperand + " = ?";
        } else {
            operationTitle.text = secondOperand + " x " + firstOperand + " = ?";
        }

        // Yields 1 to 6, one slot for each button on the two visible rows.
        int correctAnswer = UnityEngine.Random.Range(1, 7);
        button1.GetComponentInChildren<Text>().text = (correctAnswer == 1) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
        button2.GetComponentInChildren<Text>().text = (correctAnswer == 2) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
        button3.GetComponentInChildren<Text>().text = (correctAnswer == 3) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
        button4.GetComponentInChildren<Text>().text = (correctAnswer == 4) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
        button5.GetComponentInChildren<Text>().text = (correctAnswer == 5) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
        button6.GetComponentInChildren<Text>().text = (correctAnswer == 6) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
    }

    /// <summary>
    /// Set button behaviour for button click callback for multiplication operation
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void ButtonClick(Button sender)
    {
        CheckResult(sender);
    }

    /// <summary>
    ///Checks the result.
    /// </summary>
    /// <param name="sender">Sender.</param>
    private void CheckResult(Button sender)
    {
        if (onCheckResultAction != null)
        {
            // The match is on text, so the label must read exactly the product's digits.
            onCheckResultAction(sender.GetComponentInChildren<Text>().text.Equals(randomNumber.ToString()));
        }
    }

    /// <summary>
    /// Find an incorrect number to display
    /// </summary>
    /// <returns>Random number to display</returns>
    private int findIncorrectNumberToDisplay()
    {
		// The first candidate is from 1 to product + 3. The loop rejects values that were already
		// used, equal the product, are not above both factors or are under 4. It retries over 1 to
		// 2·product − 2; for a product of 6 that is 1 to 10, which leaves 4, 5, 7, 8, 9 and 10 as
		// valid picks for the five wrong slots.
		int secondRandom = randomNumber + UnityEngine.Random.Range(-(randomNumber - 1), 4);
        int count = 0;
        while (arrayOfNumbers.Contains(secondRandom) || secondRandom == randomNumber || secondRandom <= firstOperand || secondRandom <= secondOperand || secondRandom < 4) {
			secondRandom = randomNumber + UnityEngine.Random.Range(-(randomNumber - 1), randomNumber - 1);
            count++;

            // Stops after 200 retries and uses the last candidate as it is.
            if (count == (MAX_RANDOM_NUMBER * 20)) {
                break;
            }
        }
        arrayOfNumbers.Add(secondRandom);
        return secondRandom;
    }
}
