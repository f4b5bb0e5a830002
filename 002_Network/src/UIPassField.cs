/*
 * A text field type whose factory builds the field like a plain UITextField, but fixes one extra
 * flag.
 */
using UnityEngine;

public class UIPassField : UITextField
{
    //-------------------------------------------------------------------------------
    public static UIPassField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _Commit, UIKeyboardType _KeyboardType)
    {
        var field = UITools.CreateObject<UIPassField>(_Group, _ID);
        // Every caller argument is passed through unchanged, and a fixed true is added as the
        // final argument.
        field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _Commit, _KeyboardType, true);
        return field;
    }
    //-------------------------------------------------------------------------------
}
