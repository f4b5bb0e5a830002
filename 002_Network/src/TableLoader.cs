/*
 * Abstract MonoBehaviour for components that join, create, observe, request info on and leave
 * tables of one game type. Derived classes implement these actions and report back through the
 * given callbacks. They can use the shared helpers to free memory, switch to the right server, or
 * show the create-table error dialog and log it.
 */
using UnityEngine;
using Network;
using System;
using System.Linq;

public abstract class TableLoader : MonoBehaviour {

	/// <summary>
	/// The base reports GameID.INVALID; derived loaders override this to name the game they handle.
	/// </summary>
	public virtual GameID SupportGameID {
		get {
			return GameID.INVALID;
		}
	}

	public abstract void Play( TableInfo _Join, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false );

	public abstract void Play( TableInfo _Join, int _Place, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false );

	public abstract void Create( TableInfo _Join, Action _Return );
	
	public abstract void Observe( TableInfo _Join, Action _Return );

	public abstract void PlayNow( Action _Return );
	
	public abstract void RequestInfo( TableInfo _Table, Action< TableInfo > _Success, Action< string > _Failed );
	
	public abstract void Leave( TableInfo _Table, Action _Success );
	
	/// <summary>
	/// Unloads unused assets, forces a garbage collection, then defragments the runtime UI atlases.
	/// </summary>
	protected void FreeResources() {
		Resources.UnloadUnusedAssets();
		GC.Collect();
		UIRuntimeAtlas.DefragmentateAtlases( true );
	}
	
	/// <summary>
	/// Returns true when _ServerID is null, empty or the server already connected. Otherwise it
	/// logs, calls GameClient.ChangeServer and returns false, so the caller can stop its current
	/// action.
	/// </summary>
	protected bool CheckServerIDIsValid( string _ServerID ) {
		if( !string.IsNullOrEmpty( _ServerID ) && ( GameClient.instance.ConnectedServerID != _ServerID ) ) {
			Print.LogWarning( string.Format( "Reconnect from '{0}' to '{1}'", GameClient.instance.ConnectedServerID, _ServerID ) );
			GameClient.instance.ChangeServer( _ServerID, true, true );
			return false;
		}
		return true;
	}

	protected void InstantiateCreateTableError() {
		// Shows the error dialog and logs the same message key to statistics.
		UIDialogText.Instantiate( UIDialogModal.DEFAULT_ID, Language.Get( "ERROR" ), Language.Get( "ERROR_PACKET_CREATE_TABLE" ), true, UIDialog.BehaviourType.HideIfHidden, false );
		StatisticManager.LogErrorMessage( "ERROR_PACKET_CREATE_TABLE" );
	}
}
