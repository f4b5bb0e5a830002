/*
 * Event argument carrying a server identifier string, which is set once at construction and
 * read-only afterwards.
 */
using System;

public class ReconnectEventArgs : EventArgs 
{
    /* INIT *******************************************************************/
	public ReconnectEventArgs(string _ServerID)
	{
		ServerID = _ServerID;
	}

    /* PROPERTIES *************************************************************/
	public string ServerID { get; private set; }
}
