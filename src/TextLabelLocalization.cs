/*
 * Localizes the text on this object's TextMesh or, when there is none, its UI Text. Start picks a
 * font and size offset for the current language and records the resulting size as the base size.
 * It then loads the language table and replaces the component's text with its translation, using
 * the existing text as the lookup key. TextMesh text is also word-wrapped by wrapTextMesh, which
 * hands the longest row to dynamicFontSize to shrink the font from that base size.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Text label localization.
/// 
/// This class localizes labels that are used for example
/// for displaying button labels, menu descriptions etc.
/// </summary>
public class TextLabelLocalization : MonoBehaviour
{
  /// <summary>
  /// Row width limit for wrapTextMesh, compared against half the rendered width; zero or less turns
  /// wrapping off.
  /// </summary>
  [SerializeField]
  private float _lebelLenght;
  /// <summary>
  /// Letter count a row may hold before dynamicFontSize shrinks the font; zero turns shrinking off.
  /// </summary>
  [SerializeField]
  float _maxLettersPerRow;
  const string FONT_PATH = "Fonts/";
  const string DEAFAULT_FONT = "KGEmpireofDirt";
  const string SECONDARY_FONT = "MarkerFelt-Thin";


  /// <summary>
  /// Text mesh label
  /// </summary>
  TextMesh _label;
  /// <summary>
  /// UI text label
  /// </summary>
  Text _labelUI;

  /// <summary>
  /// Font size after the language adjustment in Start; dynamicFontSize resets to it before
  /// shrinking, so repeated calls don't compound.
  /// </summary>
  int initialFontSize;


  // Use this for initialization
  void Start()
  {
    _label = GetComponent<TextMesh>();
    if (_label == null)
    {
      _labelUI = GetComponent<Text>();
    }

    if (WK_Helper.Instance.GetLanguage() == "Arabic" || WK_Helper.Instance.GetLanguage() == "Chinese-Traditional" || WK_Helper.Instance.GetLanguage() == "Chinese-Simplified" || WK_Helper.Instance.GetLanguage() == "Japanese" || WK_Helper.Instance.GetLanguage() == "Korean")
    {
      Font newFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;

      if (_label == null)
      {
        _labelUI.font = newFont;
      }
      else
      {
        _label.font = newFont;
      }

      // A TextMesh draws with its renderer's material, so the renderer must switch to the new
      // font's material for the glyphs to show.
      if (_label != null)
      {
        GetComponent<Renderer>().material = newFont.material;
      }

      if (_label == null)
      {
        _labelUI.fontSize -= 2;
      }
      else
      {
        _label.fontSize -= 2;
      }
    }
    else if (WK_Helper.Instance.GetLanguage() == "Russian")
    {
      Font newFont = Resources.Load<Font>(FONT_PATH + SECONDARY_FONT);

      if (_label == null)
      {
        _labelUI.font = newFont;
        _labelUI.fontSize--;
        _labelUI.transform.localPosition = new Vector3(_labelUI.transform.localPosition.x, _labelUI.transform.localPosition.y - 0.02f, _labelUI.transform.localPosition.z);
      }
      else
      {
        _label.font = newFont;
        GetComponent<Renderer>().material = newFont.material;
        _label.fontSize--;
        _label.transform.localPosition = new Vector3(_label.transform.localPosition.x, _label.transform.localPosition.y - 0.02f, _label.transform.localPosition.z);
      }
    }
    else
    {
      Font newFont = Resources.Load<Font>(FONT_PATH + DEAFAULT_FONT);

      if (_label == null)
      {
        _labelUI.font = newFont;
      }
      else
      {
        _label.font = newFont;
      }

      if (_label == null)
      {
        _labelUI.fontSize += 10;
      }
      else
      {
        _label.fontSize += 10;
      }

      if (_label != null)
      {
        GetComponent<Renderer>().material = newFont.material;
      }
    }

    initialFontSize = _label == null ? _labelUI.fontSize : _label.fontSize;

    // The table must be loaded before GetText below, which otherwise returns the key unchanged.
    TextLocalization.LoadLanguage(WK_Helper.Instance.GetLanguage());

    if (_label == null)
    {
      _labelUI.text = TextLocalization.GetText(_labelUI.text);
    }
    else
    {
      wrapTextMesh(_label, TextLocalization.GetText(_label.text), _lebelLenght);
    }
  }

  public static void dynamicFontSize(TextMesh _tm, int _maxRowLenght)
  {
    // Both values come from a TextLabelLocalization on the same object, so the TextMesh must carry
    // one.
    int _initialSize = _tm.GetComponent<TextLabelLocalization>().getInitialFontSize();
    float _maxLettersPerRow = _tm.GetComponent<TextLabelLocalization>().getMaxLettersPerRow();

    if (_maxLettersPerRow == 0)
    {
      return;
    }

    if (_tm.fontSize != _initialSize)
    {
      _tm.fontSize = _initialSize;
    }

    if (_maxRowLenght > _maxLettersPerRow)
    {
      // Computes the percentage by which the longest row exceeds the limit and removes one size
      // point per 2.5 percent. A 24-letter row with a 20-letter limit gives 20 percent and lowers
      // the size by 8.
      float _percentageDecreasingNeeded = ((float)_maxRowLenght / _maxLettersPerRow) * 100 - 100;
      _tm.fontSize -= (int)(_percentageDecreasingNeeded / 2.5f);
    }
  }

  public int getInitialFontSize()
  {
    return initialFontSize;
  }

  public float getMaxLettersPerRow()
  {
    return _maxLettersPerRow;
  }

  /// <summary>
  /// Wraps the text mesh.
  /// 
  /// NOTE:
  /// blindly following code:
  /// http://forum.unity3d.com/threads/how-to-wordwrap-text-in-textmesh.80744/
  /// auto wrap the text and add line breaks
  /// probably need to be cross-checked on complex scenarios because in some
  /// situations last word is missed; but util library is very permissive on this,
  /// so we didn't test it unsupervised.
  /// </summary>
  /// <param name="_tm">_txt.</param>
  /// <param name="_text">_text.</param>
  /// <param name="_rowLenght">_row length.</param>
  public static void wrapTextMesh(TextMesh _tm, string _text, float _rowLenght)
  {
    int _lenOfLongestRow = 0;

    _tm.text = string.Empty;
    var buf = string.Empty;
    var words = _text.Split(' ');
    for (int i = 0; i < words.Length; i++)
    {
      // Each word is appended in turn and the renderer's bounds are re-measured; extents.x is half
      // the rendered width.
      _tm.text = _tm.text + words[i] + (i < words.Length - 1 ? " " : string.Empty);
      //hacking around its bugs
      if (_tm.GetComponent<Renderer>().bounds.extents.x > _rowLenght && _rowLenght > 0)
      {
        // On overflow the text is rebuilt from buf, the text before this word, with a line break
        // ahead of the word; the first word gets no break.
        _tm.text = buf.TrimEnd() +
          (buf.Length > 0 ? Environment.NewLine : string.Empty) +
          words[i] + " ";
      }
      buf = _tm.text;
    }

    // Row lengths are counted in characters of the wrapped text, not in rendered width.
    string[] _lines = _tm.text.Split(new[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

    for (int i = 0; i < _lines.Length; i++)
    {
      if (_lenOfLongestRow < _lines[i].Length)
      {
        _lenOfLongestRow = _lines[i].Length;
      }
    }

    dynamicFontSize(_tm, _lenOfLongestRow);
  }
}
