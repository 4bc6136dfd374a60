// Issue 6: the parental gate, the for-parents page and the data-privacy page in the host's menu scene, and the gate
// tests' rules.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ParentalGateTests : GameTest
{
    /// <summary>
    /// The log line recorded when the data-privacy page opens, shared by the parents-page message
    /// theory and the data-privacy test.
    /// </summary>
    const string PrivacyOpened = "OpenURL: https://dataprivacy.example/privacy";
    /// <summary>
    /// These count calls of the success and failure actions that ShowGate hands to the gate; xUnit
    /// builds a new test object for each test, so each test starts both at zero.
    /// </summary>
    int passed, failed;

    void ShowGate(string type = "others")
    {
        // "others" is also the settings key that RemoteSettingsSkipOrChooseTheTest sets to "yes"
        // or "no" to enable or skip this gate.
        WKParentalGate.Show(type, "Canvas", () => passed++, () => failed++);
    }

    static string YearOfAge(int age)
    {
        // This gives the birth year that makes someone the given age by this calendar year, as
        // four digits; the keypad needs the fourth digit before it decides.
        return (DateTime.Now.Year - age).ToString();
    }

    // The birth-year keypad: buttons 1-9, 11 is 0, 12 is X.
    static string[] Keys(string keys)
    {
        // Each character becomes a click on its keypad button: a digit d goes to GateButton d, '0'
        // to GateButton11 and 'X' to GateButton12, so "X0" gives the clicks on GateButton12 and
        // GateButton11.
        return keys.Select(k => "click GateButton" + (k == 'X' ? 12 : k == '0' ? 11 : k - '0')).ToArray();
    }

    [Fact]
    public void GatePassesOnAnAdultsYearAndFailsOnAChildsOrEscape()
    {
        StartMenu();
        ShowGate();
        Type("wait 1");
        // A second show while the gate is already open must not add a gate or call either action:
        // after one adult year the counts are exactly (1, 0).
        ShowGate();
        Type(Keys(YearOfAge(30)));
        Type("wait 2");
        Assert.Equal((1, 0), (passed, failed));
        Assert.True(Logged("sound: Success"));
        Assert.Null(Find("WKParentalGate"));

        ShowGate();
        Type("wait 1");
        // The fifth key after a ten-year-old's year must not count again, so the failure count
        // rises by one only.
        Type(Keys(YearOfAge(10) + "1"));
        Type("wait 2");
        Assert.Equal((1, 1), (passed, failed));
        Assert.True(Logged("sound: Error"));

        ShowGate();
        // Escape closes the gate and counts as a failure.
        Type("wait 1", "key Escape", "wait 2");
        Assert.Equal((1, 2), (passed, failed));
        Assert.Null(Find("WKParentalGate"));
    }

    [Fact]
    public void ForParentsButtonOpensTheParentsPageThroughTheGate()
    {
        StartMenu();
        // The button must sit at the horizontal centre, to one decimal place.
        Assert.Equal(0f, Find("ForParentsButton").transform.localPosition.x, 1);
        Type("click ForParentsButton", "wait 1");
        Type(Keys(YearOfAge(40)));
        Type("wait 2");
        // After an adult year the parents page loads with app id, language, platform, toolbar and
        // callback flags in its query.
        Assert.True(Logged("UniWebView load: https://kids-games.example/mobile/gameguide/for-parents/index_en.html?app=com.example.shapepuzzle&lang=en&platform=other&showtoolbar=true&uniwebviewcallback=true"));
        // The object is kept so that its state can still be checked after Escape.
        GameObject view = UnityEngine.Object.FindObjectOfType<UniWebView>().gameObject;
        // A page preloaded meanwhile stays behind the one shown, which Escape closes.
        WK_WebView.Instance.PreloadWebview("https://kids-games.example/next.html");
        // Escape goes to the shown view: it hides that view, and the host sees no quit request.
        Type("key Escape", "wait 1");
        Assert.False(view.activeSelf);
        Assert.False(Host.QuitRequested);
    }

    // Out of the menu there are no menu sounds; a closed gate still goes and runs its action.
    [Fact]
    public void AGateOutsideTheMenuStillClosesAndRunsItsAction()
    {
        StartMenu();
        Host.LoadScene("Forms_1");
        Host.Run(0.5f);
        // Forms_1 is outside the menu, so the menu sounds' singleton is gone before the gate is
        // shown.
        Assert.Null(WK_Sounds_Menu.Instance);
        ShowGate();
        Type("wait 1");
        // Closing the gate directly counts as a failure, as Escape does.
        WKParentalGate.Instance.closeParentalGate();
        Type("wait 2");
        Assert.Equal((0, 1), (passed, failed));
        Assert.Null(Find("WKParentalGate"));
    }

    [Theory]
    [InlineData("uniwebview://close", null)]
    [InlineData("uniwebview://datacollection_off", PrivacyOpened)]
    [InlineData("uniwebview://storelink/?target=play.google.com/store/apps/details?id=x", "OpenURL: https://play.google.com/store/apps/details?id=x")]
    public void ParentsPageMessages(string message, string opened)
    {
        StartMenu();
        ChildProtectionSettings.setChildProtectionSettings(ChildProtectionSettings.CP_REMOTE_PROMO_BUTTON, "no");
        Type("click ForParentsButton", "wait 1");
        UniWebView view = UnityEngine.Object.FindObjectOfType<UniWebView>();
        // A close message hides the view and opens nothing; the privacy and store-link messages
        // open a page and leave the view active.
        view.SimulateMessage(message);
        Type("wait 1");
        // The view stays active exactly when something was opened.
        Assert.Equal(opened != null, view.gameObject.activeSelf);
        Assert.True(opened == null || Logged(opened));
    }

    [Fact]
    public void DataPrivacyPageOpensWithAndWithoutTheGate()
    {
        StartMenu();
        WK_DataPrivacyManager privacy = WK_DataPrivacyManager.Instance;
        // With true the page waits behind the gate, so nothing is logged until an adult year is
        // typed.
        privacy.ShowDataPrivacyPage(true);
        Type("wait 1");
        Assert.False(Logged(PrivacyOpened));
        Type(Keys(YearOfAge(30)));
        Type("wait 2");
        Assert.True(Logged(PrivacyOpened));
        // The log is cleared so the last check cannot match the first opening.
        Log.Clear();
        // Without the flag the page opens at once, with no gate and no frame run.
        privacy.ShowDataPrivacyPage();
        Assert.True(Logged(PrivacyOpened));
    }

    [Theory]
    [InlineData("yes", "multi", 2, "x")]
    [InlineData("yes", "birth", 4, "_")]
    [InlineData("yes", "", 1, "+")]
    [InlineData("yes", "other", 1, "+")]
    [InlineData("no", "multi", 0, null)]
    public void RemoteSettingsSkipOrChooseTheTest(string enabled, string version, int rows, string operation)
    {
        // No menu is started here, so the test makes its own EventSystem before showing the gate.
        new GameObject("EventSystem", typeof(EventSystem));
        ChildProtectionSettings.setChildProtectionSettings("others", enabled);
        ChildProtectionSettings.setChildProtectionSettings(ChildProtectionSettings.CP_REMOTE_VERSION, version);
        ShowGate();
        // A disabled gate reports success at once, before any frame runs, and builds no gate
        // object.
        Assert.Equal(rows == 0 ? 1 : 0, passed);
        Host.Run(0.1f);
        GameObject gate = Find("WKParentalGate");
        Assert.Equal(rows == 0, gate == null);
        // The version picks the test: "multi" shows two button rows, "birth" four, and an empty or
        // unknown version falls back to addition with one row.
        Assert.Equal(rows, Enumerable.Range(1, 4).Count(i => Find("GateButtonRow" + i) != null));
        Assert.True(rows == 0 || Find("GateOperationTitle").GetComponent<Text>().text.Contains(operation));
    }

    // The gate prefab's parts, for driving a test directly.
    static Text TextOf(GameObject gate, string name)
    {
        // Inactive children count too; First throws when no Text has that name.
        return gate.GetComponentsInChildren<Text>(true).First(t => t.name == name);
    }

    static string Label(Button b)
    {
        return b.GetComponentInChildren<Text>(true).text;
    }

    static IParentalGateBehaviour Create(Type type, Action<bool> result, out Text operation, out Button[] buttons)
    {
        // The prefab asset is used as loaded, without being instantiated.
        GameObject gate = Resources.Load<GameObject>("ralrenix/ParentalGate/WKParentalGate");
        Transform grid = gate.GetComponentsInChildren<Transform>(true).First(t => t.name == "GateButtonGrid");
        operation = TextOf(gate, "GateOperationTitle");
        buttons = grid.GetComponentsInChildren<Button>(true);
        // The behaviour is built by reflection with main title, secondary title, operation text,
        // button grid and result action, then SetParentalGate fills the texts and buttons.
        var b = (IParentalGateBehaviour)Activator.CreateInstance(type, TextOf(gate, "GateMainTitle"), TextOf(gate, "GateSecondaryTitle"), operation, grid, result);
        b.SetParentalGate();
        return b;
    }

    [Theory]
    [InlineData(typeof(ParentalGateBehaviourAddition), 3, "+")]
    [InlineData(typeof(ParentalGateBehaviourMultiplication), 6, "x")]
    public void OneRightAnswerAmongDistinctWrongOnes(Type type, int shown, string op)
    {
        // Each seed gives a repeatable random task, so 100 different tasks are checked.
        for (int seed = 0; seed < 100; seed++)
        {
            UnityEngine.Random.InitState(seed);
            bool? result = null;
            IParentalGateBehaviour gate = Create(type, r => result = r, out Text operation, out Button[] buttons);
            // The task reads "a op b", so "3 + 4" splits into 3, "+" and 4, and the answer is 7.
            string[] task = operation.text.Split(' ');
            Assert.Equal(op, task[1]);
            int a = int.Parse(task[0]), b = int.Parse(task[2]);
            string answer = (op == "+" ? a + b : a * b).ToString();
            // Only the first buttons carry answers: 3 for addition, 6 for multiplication.
            Button[] offered = buttons.Take(shown).ToArray();
            Assert.Single(offered, x => Label(x) == answer);
            int[] wrong = offered.Select(Label).Where(l => l != answer).Select(int.Parse).ToArray();
            Assert.Equal(shown - 1, wrong.Distinct().Count());
            // Each wrong answer must exceed both operands and be at least 4, so for "2 + 1" wrong
            // answers start at 4.
            Assert.All(wrong, w => Assert.True(w > Math.Max(a, b) && w >= 4, operation.text + " offers " + w));
            // A wrong click reports false, yet the same gate still takes the right answer and then
            // reports true.
            gate.ButtonClick(offered.First(x => Label(x) != answer));
            Assert.False(result);
            gate.ButtonClick(offered.First(x => Label(x) == answer));
            Assert.True(result);
        }
    }

    static void Press(IParentalGateBehaviour gate, Button[] buttons, string keys)
    {
        foreach (char k in keys)
        {
            // First throws when no button has the character as its label; 'X' is a label too.
            gate.ButtonClick(buttons.First(b => Label(b) == k.ToString()));
        }
    }

    [Fact]
    public void BirthYearKeypadEntersAndDeletesDigits()
    {
        bool? result = null;
        IParentalGateBehaviour gate = Create(typeof(ParentalGateBehaviourBirthdate), r => result = r, out Text operation, out Button[] buttons);
        // The labels run 1 to 9, then an unchecked tenth button, then 0 and X, matching the
        // numbering that Keys uses.
        Assert.Equal("123456789?0X", string.Concat(buttons.Select((b, i) => i == 9 ? "?" : Label(b))));
        Press(gate, buttons, "19");
        // Entered digits come first and underscores fill the rest, so "19" shows as "19__" once
        // spaces are removed.
        Assert.Equal("19__", operation.text.Replace(" ", ""));
        // Three deletes on two digits: the third finds nothing and leaves "____".
        Press(gate, buttons, "XXX");
        Assert.Equal("____", operation.text.Replace(" ", ""));
        // A wrong fifth-year digit is typed and deleted with X before the last digit, so only the
        // corrected year decides.
        Press(gate, buttons, YearOfAge(30).Substring(0, 3) + "5X" + YearOfAge(30).Substring(3));
        Assert.True(result);
    }

    [Theory]
    [InlineData(17, false)]
    [InlineData(18, true)]
    [InlineData(149, true)]
    [InlineData(150, false)]
    public void BirthYearPassesForAges18To149(int age, bool passes)
    {
        bool? result = null;
        IParentalGateBehaviour gate = Create(typeof(ParentalGateBehaviourBirthdate), r => result = r, out Text _, out Button[] buttons);
        Press(gate, buttons, YearOfAge(age).Substring(0, 3));
        // Nothing is decided before the fourth digit.
        Assert.Null(result);
        Press(gate, buttons, YearOfAge(age).Substring(3));
        // Ages 17 and 150 fail while 18 and 149 pass, so by year difference the gate accepts 18 to
        // 149 inclusive.
        Assert.Equal(passes, result);
    }
}
