using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Text localization.
/// 
/// This class localizes labels that are used for example
/// for displaying button labels, menu descriptions etc.
/// </summary>

public class TextLocalization : MonoBehaviour
{
  /// <summary>
  /// TextLocalization instance
  /// </summary>
  static TextLocalization instance;

  private TextLocalization()
  {
  }

  /// <summary>
  /// Gets the instance.
  /// </summary>
  /// <value>The instance.</value>
  static TextLocalization Instance
  {
    get
    {
      // Created on first use; the singleton only anchors a GameObject, while all the data sits in
      // static tables.
      if (instance == null)
      {
        var localizationObj = new GameObject("Default TextLocalization");
        instance = (TextLocalization)localizationObj.AddComponent(typeof(TextLocalization));
      }
      return instance;
    }
  }

  /// <summary>
  /// Gets the instance of the singleton MonoBehavior.
  /// </summary>
  /// <returns>The instance.</returns>
	public static TextLocalization GetInstance()
    {
        return Instance;
    }

  /// <summary>
  /// Loads the language - i.e. the text resource identified by <paramref name="filename"/>.
  /// </summary>
  /// <returns>a boolean value describing whether the load was successful.</returns>
  /// <param name="filename">filename of the text resource.</param>
  public static bool LoadLanguage(string filename)
  {
    GetInstance();

    // A null filename clears the table but then fails in isDefaultLanguage.
    if (filename == null)
    {
      textTable = null;
    }

    string filepath = "Localization/" + filename;
    TextAsset textAsset = (TextAsset)Resources.Load(filepath);

    // When the resource is missing, the previously loaded table is kept and true is still
    // returned.
    if( textAsset == null )
    {
    }
    else
    {
      if ( textTable == null )
      {
        textTable = new Hashtable();
      }
      textTable.Clear();
      buildTable( textAsset, textTable );
    }

    // For non-default languages, English is also loaded as a fallback for keys with no
    // translation.
    if (!isDefaultLanguage(filename))
    {
      string defaultFilepath = "Localization/" + DEFAULT_LANGUAGE;
      TextAsset defaultTextAsset = (TextAsset)Resources.Load(defaultFilepath);

      if (textTableDefault == null)
      {
        textTableDefault = new Hashtable();
      }
      textTableDefault.Clear();
      // Throws when the default language resource is missing.
      buildTable(defaultTextAsset, textTableDefault);
    }

    return true;
  }

  /// <summary>
  /// Determines whether this instance is default language the specified _language.
  /// </summary>
  /// <returns><c>true</c> if this instance is default language the specified _language; otherwise, <c>false</c>.</returns>
  /// <param name="_language">Language.</param>
  private static bool isDefaultLanguage(string _language)
  {
    return _language.Equals(DEFAULT_LANGUAGE);
  }

  /// <summary>
  /// Builds the table from the given specific @asset. To make life easier,
  /// we decided to use a simple text format to load translated sentences.
  /// The text format is like this:
  /// 
  /// - string: "PreKey1"
  /// - translation: "Translated #1"
  /// - string: "PreKey2"
  /// - translation: "Translated #2"
  /// - string: "PreKey3"
  /// - translation: "Translated #3"
  /// 
  /// </summary>
  /// <param name="_textAsset">A text asset.</param>
  private static void buildTable(TextAsset _textAsset, Hashtable _textTable)
  {
    // The format is a "string:" line followed by a "translation:" line. Substring removes the
    // prefix and the closing quote, and a literal \n becomes a newline.
    System.IO.StringReader reader = new System.IO.StringReader(_textAsset.text);

    string _key = null;
    string _text = null;

    string line;
    while ((line = reader.ReadLine()) != null)
    {
      line = line.Trim();

      if (line.StartsWith("string: \""))
      {
        _key = line.Substring(9, line.Length - 10);
        _key = _key.Replace("\\n", "\n");
      }
      else if (line.StartsWith("translation: \""))
      {
        _text = line.Substring(14, line.Length - 15);
        _text = _text.Replace("\\n", "\n");
      }
      // A pair is stored only when both parts are present. A duplicate key makes Hashtable.Add
      // throw.
      if (_key != null && _text != null)
      {
        _textTable.Add(_key, _text);
        _text = null;
        _key = null;
      }
    }
    reader.Close();
  }

  /// <summary>
  /// Gets a (translated) text from the loaded resource file. 
  /// </summary>
  /// <returns>The text.</returns>
  /// <param name="key">The key to lookup.</param>
  public static string GetText(string key)
  {
    // Empty translations are ignored and the key is returned, so a caller always gets text back.
    if (key != null)
    {
      if ((textTable != null) && textTable.ContainsKey(key))
      {
        string translated = (string)textTable[key];
        if (translated.Length > 0) key = translated;
      }
      else if ((textTableDefault != null) && textTableDefault.ContainsKey(key))
      {
        string translated = (string)textTableDefault[key];
        if (translated.Length > 0) key = translated;
      }
    }
    return key;
  }

  private static string DEFAULT_LANGUAGE = "English";
  /// <summary>
  /// The text table containing the key/string pairs
  /// </summary>
  private static Hashtable textTable;
  private static Hashtable textTableDefault;
}
