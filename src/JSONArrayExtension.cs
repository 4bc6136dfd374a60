/*
 * Copies a SimpleJSON array's nodes, in index order, into a plain JSONNode array of equal length.
 */
using SimpleJSON;

public static class JSONArrayExtension
{
    public static JSONNode[] ToArray(this JSONArray jsonArray)
    {
        JSONNode[] array = new JSONNode[jsonArray.Count];
        for (int i = 0; i < jsonArray.Count; i++)
        {
            array[i] = jsonArray[i];
        }
        return array;
    }
}
