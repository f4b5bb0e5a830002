/*
 * Event argument carrying a PlayerInfo profile, which is set once at construction and read-only
 * afterwards.
 */
using System;

public class ProfileUpdateEventsArgs : EventArgs 
{
    /* INIT *******************************************************************/
    public ProfileUpdateEventsArgs(PlayerInfo _Profile)
    {
        Profile = _Profile;
    }

    /* PROPERTIES *************************************************************/
    public PlayerInfo Profile { get; private set; }
}
