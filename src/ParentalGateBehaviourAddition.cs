/*
 * Builds an addition quiz for the parental gate. SetParentalGate picks a sum, writes it to
 * operationTitle and labels the first three buttons, with the correct answer in a random slot and
 * wrong answers in the others. When a button is pressed, ButtonClick compares its label to the
 * stored sum and reports true or false through the callback given to the constructor. The sum and
 * operands stay in fields between these calls, so SetParentalGate must run before a click is
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ParentalGateBehaviourAddition : IParentalGateBehaviour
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
    /// Holds every wrong answer produced so far so later picks avoid repeats; entries stay across
    /// SetParentalGate calls on the same instance.
    /// </summary>
    private System.Collections.ArrayList arrayOfNumbers = new System.Collections.ArrayList();

    private const int MIN_RANDOM_NUMBER = 4;
    private const int MAX_RANDOM_NUMBER = 10;
    private const int MIN_RANDOM_SUMMAND = 1;
    private const int MAX_RANDOM_SUMMAND = 3;
    private int randomNumber;
    private int firstOperand;
    private int secondOperand;

    public ParentalGateBehaviourAddition(Text mainTitle, Text secondaryTitle, Text operationTitle, Transform buttonGrid, Action<bool> onCheckResultAction)
    {
        this.mainTitle = mainTitle;
        this.secondaryTitle = secondaryTitle;
        this.operationTitle = operationTitle;
        this.onCheckResultAction = onCheckResultAction;
        buttonRows = buttonGrid.GetTransformsInChildrenOnly();  // Gets the all rows from the grid array.
        foreach (Transform row in buttonRows) {
            buttons.AddRange(row.GetComponentsInChildren<Button>(true));    // Add all the buttons under a row..
        }

        // Requires at least twelve buttons gathered in row order; with fewer, the indexing throws.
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
    /// Set parental gate behaviour for addition sum
    /// </summary>
    public void SetParentalGate()
    {
        if(buttonRows.Length < 4)
        {
            Debug.LogError("Parental gate should have for button rows. Error");
            return;
        }

        buttonRows[0].gameObject.SetActive(true);
        buttonRows[1].gameObject.SetActive(false);
        buttonRows[2].gameObject.SetActive(false);
        buttonRows[3].gameObject.SetActive(false);
        // Integer Random.Range excludes its upper bound, so firstOperand is 1 or 2 and the sum is
        // 4 to 9; for example, 2 and 7 give secondOperand 5, shown as "5 + 2 = ?".
        firstOperand = UnityEngine.Random.Range(MIN_RANDOM_SUMMAND, MAX_RANDOM_SUMMAND);
        randomNumber = UnityEngine.Random.Range(MIN_RANDOM_NUMBER, MAX_RANDOM_NUMBER);
        secondOperand = randomNumber - firstOperand;

        if (firstOperand > secondOperand) {
            operationTitle.text = firstOperand + " + " + secondOperand + " = ?";
        } else {
            operationTitle.text = secondOperand + " + " + firstOperand + " = ?";
        }

        // Yields 1, 2 or 3, choosing which of the three visible buttons carries the sum.
        int correctAnswer = UnityEngine.Random.Range(1, 4);
        button1.GetComponentInChildren<Text>().text = (correctAnswer == 1) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
        button2.GetComponentInChildren<Text>().text = (correctAnswer == 2) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
        button3.GetComponentInChildren<Text>().text = (correctAnswer == 3) ? randomNumber.ToString() : findIncorrectNumberToDisplay().ToString();
    }

    /// <summary>
    /// Set button behaviour for button click callback.
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void ButtonClick(Button sender)
    {
        CheckResult(sender);
    }

    /// <summary>
    /// Compares the result and populates the result with the sender.
    /// </summary>
    /// <param name="sender">Sender.</param>
    private void CheckResult(Button sender)
    {
        if (onCheckResultAction != null)
        {
            // The comparison is on text, so the label must read exactly the sum's digits.
            onCheckResultAction(sender.GetComponentInChildren<Text>().text.Equals(randomNumber.ToString()));
        }
    }

    /// <summary>
    /// GEts an incorrect number to display.
    /// </summary>
    /// <returns>The incorrect number to display.</returns>
    private int findIncorrectNumberToDisplay()
    {
        // The first candidate lies between 1 and randomNumber + 3. The loop rejects a value that
        // was already used, equals the answer, is not above both operands or is below 4. It then
        // retries over 1 to 2·randomNumber − 2, for example 1 to 12 for a sum of 7.
        int secondRandom = randomNumber + UnityEngine.Random.Range(-(randomNumber - 1), 4);
        int count = 0;
        while (arrayOfNumbers.Contains(secondRandom) || secondRandom == randomNumber || secondRandom <= firstOperand || secondRandom <= secondOperand || secondRandom < 4)
        {
            secondRandom = randomNumber + UnityEngine.Random.Range(-(randomNumber - 1), randomNumber - 1);
            count++;

            // After 200 retries the loop stops and the last candidate is used as it is.
            if (count == (MAX_RANDOM_NUMBER * 20))
            {
                break;
            }
        }
        arrayOfNumbers.Add(secondRandom);
        return secondRandom;
    }
}
