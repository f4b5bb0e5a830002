using System;

/// <summary>
/// Uri helpers.
/// </summary>
public static class ExtensionUri
{
    /// <summary>
    /// The URI's query parameters, decoded (UTF-8).
    /// </summary>
    public static UrlTools.HttpValueCollection GetValues(this Uri _Uri)
    {
        UrlTools.HttpValueCollection values = new UrlTools.HttpValueCollection();
        UrlTools.HttpUtility.ParseQueryString(_Uri.Query, System.Text.Encoding.UTF8, values);
        return values;
    }
}
