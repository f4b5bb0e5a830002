using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public abstract class SceneTableLoader : TableLoader
{
	public const string SCENE_NAME = "Table";
	protected const float LOAD_TABLE_PROGRESS_MIN = 0.0f;
	protected const float LOAD_TABLE_PROGRESS_LIMIT = 0.7f;

	/// <summary>
	/// Frees the table's slot and resources before the async load starts. The table opens in the
	/// top-left view, or with multiview on in the grid cell the player is in, beside other tables.
	/// </summary>
	protected void LoadTable(Session _Info)
	{
		UpdateProgress(LOAD_TABLE_PROGRESS_MIN);
		MultiviewSlot slot = MultiviewManager.instance.CurrentSlot;
		if (!Account.instance.EnableMultiview || slot == MultiviewSlot.All || slot == MultiviewSlot.None || slot == MultiviewSlot.Hidden)
			slot = MultiviewSlot.TopLeft;
		MultiviewManager.instance.DetachViewFromSlot(slot);
		FreeResources();
		StartCoroutine(LoadAsync(slot, _Info));
	}

    protected IEnumerator LoadAsync(MultiviewSlot _Slot, Session _Info)
    {
		UpdateProgress(LOAD_TABLE_PROGRESS_MIN);
		Print.Log ("Start loading roulette scene");
		// Waits for the bundle check. If no local bundle exists, the scene is loaded from the
		// build instead.
		yield return StartCoroutine(AssetBundleManager.instance.CheckBundleCoroutine("Table.unity"));
		AssetBundle tableBundle = AssetBundleManager.instance.GetLocalBundle("Table.unity");
		if (tableBundle != null)
		{
		    Print.Log("Downloaded bundle, loading it");
		    tableBundle.LoadAllAssets();
		    Print.Log("Loaded bundle, loading scene");
		}
		else
		{
            Print.Log("Not using asset bundles for scene");
		}
		// Loaded additively, then made the active scene once loading is done.
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(SCENE_NAME, LoadSceneMode.Additive);

        while (!asyncLoad.isDone)
        {
			// Scene loading fills 0 to 0.7 of progress. Example: async progress 0.5 gives 0.35.
			UpdateProgress(LOAD_TABLE_PROGRESS_MIN + LOAD_TABLE_PROGRESS_LIMIT * asyncLoad.progress);
            yield return new WaitForEndOfFrame();
        }
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(SCENE_NAME));
        // Assumes the loaded scene holds exactly one SceneTable, the one no slot holds yet. A missing one would throw below.
        SceneTable scene = FindObjectsOfType<SceneTable>().First(_Table => MultiviewManager.instance.GetSlotByView(_Table) == null);
        scene.name = MenuUtils.CreateViewName(_Slot, scene.GetType());
        MultiviewManager.instance.AttachViewToSlot(_Slot, scene, false);
		MultiviewManager.instance.SwitchToView(_Slot);
		// Table init maps its own 0..1 to 0.7..1. Example: 0.5 gives 0.85.
		yield return StartCoroutine(scene.Init(_Info, delegate(float _Progress) {UpdateProgress(SceneTableLoader.LOAD_TABLE_PROGRESS_LIMIT + (1.0f - SceneTableLoader.LOAD_TABLE_PROGRESS_LIMIT) * _Progress);}));
        UIDialogShop.Instantiate(null, null, ShopClassType.Gift, null, null, true);
		StatisticManager.LogTableJoined (_Info.Spectate);
		UpdateProgress(1.0f);

        UIBlurredLoader.DestroyInstance(null);
	}

	private void UpdateProgress(float _Progress)
	{
	}
}
