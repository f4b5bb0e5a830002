/*
 * Shows a broadcast text message. In dialog style it opens a 700 by 100 modal whose text page has
 * a single OK button. In other styles it returns a plain text page with the same title and
 * message. Its Type is NotLoggable, and DeleteEvent runs before any view is built.
 */
using Network.Packets;
using System;
using System.Xml.Serialization;


public class BroadcastEventArgs : ServerEventArgs 
{
    public BroadcastEventArgs()
    {

    }

    public BroadcastEventArgs( bool _Offline,String _Message )
        : base( _Offline )
    {
        Message = _Message;
    }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.NotLoggable; }
    }

    public String Message { get; set; }

    public override UINode CreateView( UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style )
    {
        DeleteEvent();
        if( _Style == UIContentStyle.Dialog )
        {
            // dialog is declared before close so that the lambda captures the variable and sees
            // the modal once Instantiate has returned. The IsNotNULL check covers a call made
            // before that.
            UIDialogModal dialog = null;

            System.Action close = () =>
            {
                if( dialog.IsNotNULL() )
                    dialog.Remove();
            };

            dialog = UIDialogModal.Instantiate( UIDialogModal.DEFAULT_ID, Account.instance.DialogHolder, new UISize( 700.0f, 100.0f ),
             ( _DialogRect ) => UIWindowFrame.Create( null, "window", _DialogRect, ( _Frame, _FrameRect ) =>
               {
                   // close is given both to the text page and to the window frame, so either one
                   // removes the same modal.
                   UITextPage page = UITextPage.Create( _Frame, "content", _FrameRect, _Style, Language.Get( "MESSAGES_EVENT_BROADCAST_TEXT" ), Message, new UIContentButton[] {
                       new UIContentButton(){ Text = Language.Get( "GENERAL_OK" ) },
                   }, close );

                   return page.Rect;
               }, close ), true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.Nothing, () => true ); 

            return dialog;

        }
        return UITextPage.Create( _Group, "content", _Rect, _Style, Language.Get( "MESSAGES_EVENT_BROADCAST_TEXT" ), Message );
    }
}
