/*
 * Asks for a four-digit birth year on a keypad. SetParentalGate shows all four rows, labels the
 * keys with digits plus an "X" key and sets localized titles. Each click goes to ButtonClick,
 * which adds a digit, or calls Pop for a non-numeric label. It then redraws the year, and once
 * four digits are held it passes the age test to the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParentalGateBehaviourBirthdate : IParentalGateBehaviour
{
    Text mainTitle;
    Text secondaryTitle;
    Text operationTitle;

    private Action<bool> onCheckResultAction;

    private Transform[] buttonRows;

    private List<Button> buttons = new List<Button>();

    private List<int> inputDate = new List<int>(4);

    public ParentalGateBehaviourBirthdate(Text mainTitle, Text secondaryTitle, Text operationTitle, Transform buttonGrid, Action<bool> onCheckResultAction)
    {
        this.mainTitle = mainTitle;
        this.secondaryTitle = secondaryTitle;
        this.operationTitle = operationTitle;
        this.onCheckResultAction = onCheckResultAction;
        buttonRows = buttonGrid.GetTransformsInChildrenOnly();  // Gets the all rows from the gird array.
        foreach (Transform row in buttonRows)
        {
            buttons.AddRange(row.GetComponentsInChildren<Button>(true));    // Add all the buttons under a row..
        }
    }

    public void SetParentalGate()
    {
        if (buttonRows.Length < 4)
        {
            Debug.LogError("Parental gate should have for button rows. Error");
            return;
        }
        buttonRows[0].gameObject.SetActive(true);
        buttonRows[1].gameObject.SetActive(true);
        buttonRows[2].gameObject.SetActive(true);
        buttonRows[3].gameObject.SetActive(true);
        for (int i = 0; i < 9; i++)
        {
            // Labels buttons 0 to 8 as 1 to 9; index 9 is left unchanged, index 10 becomes "0" and
            // index 11 becomes "X".
            buttons[i].GetComponentInChildren<Text>().text = (i + 1).ToString();
        }
        buttons[10].GetComponentInChildren<Text>().text = "0";
        buttons[11].GetComponentInChildren<Text>().text = "X";
        mainTitle.text = TextLocalization.GetText("popup.parental_gate.title.birth");
        secondaryTitle.text = TextLocalization.GetText("popup.parental_gate.privacy");
        operationTitle.text = "_ _ _ _";
    }

    /// <summary>
    /// Set button behaviour for button click callback.
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void ButtonClick(Button sender)
    {
        int digit;
        // Any label that does not parse as an integer, such as "X", takes the Pop branch.
        if (int.TryParse(sender.GetComponentInChildren<Text>().text, out digit))
        {
            inputDate.Push(digit, 4);
        }
        else
        {
            inputDate.Pop();
        }

        UpdateDate();
        if (inputDate.Count == 4)
        {
            CheckResult();
        }
    }

    /// <summary>
    /// Compares the result and populates the result with the sender.
    /// </summary>
    private void CheckResult()
    {
        // Digits 1, 9, 8, 5 form 1985, and the result passes only when the age against the current
        // year is from 18 to 149.
        int inputDateNumber = inputDate[0] * 1000 + inputDate[1] * 100 + inputDate[2] * 10 + inputDate[3];
        int age = DateTime.Now.Year - inputDateNumber;
        if (onCheckResultAction != null)
        {
            onCheckResultAction(age > 17 && age < 150);
        }
    }

    /// <summary>
    /// Updates the date by showing correct input.
    /// </summary>
    private void UpdateDate()
    {
        string date = string.Empty;
        for (int i = 0; i < 4; i++)
        {
            date += " ";
            // Filled positions show their digit and empty ones an underscore, so after 1 and 9 the
            // text begins "1 9 _".
            date += (inputDate.Count > i) ? inputDate[i].ToString() : "_ ";
        }
        date = date.Trim();
        operationTitle.text = date;
    }
}
