/*
 * Drives campaign saving end to end: a booted campaign with two cities is changed, saved through
 * the save screen's buttons or the manager, changed again, and then loaded or inspected. Each test
 * calls BootCampaign first, and MakeSaveScreen before any click. UI and Text then reach widgets by
 * path under the front end's screen manager. SavePath and SavedData read slot files under
 * m_dataPath directly, so tests can check the disk and compare saved payloads as raw JSON text.
 */
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Campaign save slots through the save screen, the quit dialog and the game's own
/// autosaves, and signals reaching the data classes' private slots.
/// </summary>
public class SaveTests : GameTest
{
	[Fact]
	public void ASavedCampaignLoadsBackTheSameFromTheSaveScreen()
	{
		BootCampaign();
		GlobeLocationData london = GlobeDataController.Instance().GetLocationData(0);
		london.SetTowerInfectionLevel(0.4f);
		SoldierRoster roster = SoldierRoster.Instance();
		SoldierData soldier = roster.m_soldiers[0];
		soldier.GetStat(eSoldierStat.ARMOR).SetLevel(3);
		roster.SoldierKilled(roster.m_soldiers[roster.m_soldiers.Count - 1]);
		int recruited = roster.GetNumSoldiersRecruited();
		PlayerData15.Instance().SetCredits(250);
		// The values set here (infection 0.4, armour level 3, one killed soldier and 250 credits)
		// are the ones the load must bring back.
		MakeSaveScreen();

		// Saving with no slot selected adds a slot. After the screen is pushed again, its first
		// row reads Save 0 with the manual save label.
		UICamera.HostClick(UI("SaveGameScreen/OnSaveAutoName"));
		FEScreenManager.Instance().PushScreen("SaveGameScreen");
		Assert.Equal("Save 0", Text("SaveGameScreen/SaveGameSlots/0/STATES/UNSELECTED/CODE_DetailsLabel"));
		Assert.Equal("TEXT_ManualSaveLabel", Text("SaveGameScreen/SaveGameSlots/0/STATES/UNSELECTED/AutoSaveLabel"));

		// These changes must be undone by the load, showing that the values came from the slot
		// rather than from memory.
		london.SetTowerInfectionLevel(0.9f);
		soldier.GetStat(eSoldierStat.ARMOR).SetLevel(0);
		PlayerData15.Instance().SetCredits(5);
		UICamera.HostClick(UI("SaveGameScreen/SaveGameSlots/0"));
		UICamera.HostClick(UI("SaveGameScreen/OnLoadClicked"));

		Assert.Equal(0.4f, london.GetInfectionLevel());
		SoldierData loaded = roster.m_soldiers[0];
		Assert.Equal(soldier.GetName(), loaded.GetName());
		Assert.Equal(3, loaded.GetStatLevel(eSoldierStat.ARMOR));
		Assert.Equal(250, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(recruited, roster.GetNumSoldiersRecruited());
		// Saving again as uid 1 and comparing its data payload to uid 0 checks the round trip text
		// for text. Because raw JSON is compared, any change in field order or formatting fails
		// the check.
		Assert.True(SaveGameManager.Instance().ManualSave("Again"));
		Assert.Equal(SavedData(0), SavedData(1));
		Engine.Step(2);
		Assert.Equal(FlowController.eState.FRONTEND, FlowController.Instance().GetState());
	}

	[Fact]
	public void OverwritingASlotReplacesItOnlyOnceTheNewSaveSucceeded()
	{
		BootCampaign();
		SaveGameManager.Instance().ManualSave("Before the meteor");
		MakeSaveScreen();

		// Saving over the selected slot asks through the YesNoDialog. After Yes there is still one
		// slot, reporting uid 1 and keeping its description.
		UICamera.HostClick(UI("SaveGameScreen/SaveGameSlots/0"));
		UICamera.HostClick(UI("SaveGameScreen/OnSaveAutoName"));
		Assert.True(FEScreenManager.Instance().IsAtScreen("YesNoDialog"));
		UICamera.HostClick(UI("YesNoDialog/Yes"));
		Assert.Equal(1, SaveGameManager.Instance().GetNumSlots());
		Assert.Equal(1, SaveGameManager.Instance().GetSlotDescriptorByIndex(0).m_uid);
		Assert.Equal("Before the meteor", SaveGameManager.Instance().GetSlotDescriptorByIndex(0).m_desc);

		FEScreenManager.Instance().PushScreen("SaveGameScreen");
		UICamera.HostClick(UI("SaveGameScreen/SaveGameSlots/0"));
		UICamera.HostClick(UI("SaveGameScreen/OnSaveAutoName"));
		// Saving is disabled between the prompt and the Yes, so the overwrite fails and the
		// ContinueDialog shows the error. After Refresh rereads the slots, the uid 1 slot is still
		// there.
		SaveGameManager.Instance().DisableSaving();
		UICamera.HostClick(UI("YesNoDialog/Yes"));
		Assert.True(FEScreenManager.Instance().IsAtScreen("ContinueDialog"));
		Assert.Equal("TEXT_SaveGameError", Text("ContinueDialog/MessageLabel"));
		SaveGameManager.Instance().Refresh();
		Assert.Equal(1, SaveGameManager.Instance().GetSlotDescriptorByIndex(0).m_uid);
	}

	[Fact]
	public void ASlotIsDeletedOnlyOnceConfirmed()
	{
		BootCampaign();
		SaveGameManager.Instance().ManualSave("Old");
		MakeSaveScreen();

		UICamera.HostClick(UI("SaveGameScreen/SaveGameSlots/0"));
		UICamera.HostClick(UI("SaveGameScreen/OnDeleteClicked"));
		// Answering No must leave the file on disk; only the confirmed second attempt removes the
		// file and the slot.
		UICamera.HostClick(UI("YesNoDialog/No"));
		Assert.True(File.Exists(SavePath(0)));

		UICamera.HostClick(UI("SaveGameScreen/OnDeleteClicked"));
		UICamera.HostClick(UI("YesNoDialog/Yes"));
		Assert.False(File.Exists(SavePath(0)));
		Assert.Equal(0, SaveGameManager.Instance().GetNumSlots());
		// After a step, UI finds no row under SaveGameSlots and returns null.
		Engine.Step();
		Assert.Null(UI("SaveGameScreen/SaveGameSlots/0"));
	}

	[Fact]
	public void ACorruptSlotFailsToLoadAndOffersToDeleteIt()
	{
		BootCampaign();
		Directory.CreateDirectory(Path.GetDirectoryName(SavePath(3)));
		// The file is cut off mid-JSON, yet the list still shows Save 3; the corruption is
		// reported only when loading.
		File.WriteAllText(SavePath(3), "{ \"uid\": 3, \"desc\": ");
		MakeSaveScreen();
		Assert.Equal("Save 3", Text("SaveGameScreen/SaveGameSlots/0/STATES/UNSELECTED/CODE_DetailsLabel"));

		UICamera.HostClick(UI("SaveGameScreen/SaveGameSlots/0"));
		UICamera.HostClick(UI("SaveGameScreen/OnLoadClicked"));
		Assert.Equal("TEXT_SaveGame_Corrupted", Text("YesNoDialog/MessageLabel"));
		// Yes on the corruption prompt deletes the file and leaves no slots.
		UICamera.HostClick(UI("YesNoDialog/Yes"));
		Assert.False(File.Exists(SavePath(3)));
		Assert.Equal(0, SaveGameManager.Instance().GetNumSlots());
	}

	[Fact]
	public void AutosaveAndCheckpointKeepOneSlotEachAndFinishedGamesLeaveTheList()
	{
		BootCampaign();
		// Adding -10000 visual days must put the campaign in FAILED_DOOMSDAY on the next step,
		// leaving a single autosave slot.
		TimeData.Instance().AddVisualDays(-10000f);
		Engine.Step();
		Assert.Equal(GameStateDataController.eMetaGameState.FAILED_DOOMSDAY, GameStateDataController.Instance().GetMetaGameState());
		SaveGameManager saves = SaveGameManager.Instance();
		Assert.Equal(1, saves.GetNumSlots());
		Assert.True(saves.GetSlotDescriptorByIndex(0).isAutoSave);

		// Two checkpoint saves, a manual save and an autosave after the stage finished give three
		// slots. Slot 0 stays the autosave and now records FINISHED.
		saves.CheckpointSave();
		saves.CheckpointSave();
		saves.ManualSave("Mine");
		GameStateDataController.Instance().StageFinished();
		saves.AutoSave();
		saves.Refresh();
		Assert.Equal(3, saves.GetNumSlots());
		Assert.True(saves.GetSlotDescriptorByIndex(0).isAutoSave);
		Assert.Equal(GameStateDataController.eMetaGameState.FINISHED, saves.GetSlotDescriptorByIndex(0).m_metaGameState);

		// The screen lists the manual save first and the checkpoint second. There is no third row,
		// so the finished autosave is counted by the manager but left out of the list.
		MakeSaveScreen();
		Assert.Equal("Mine", Text("SaveGameScreen/SaveGameSlots/0/STATES/UNSELECTED/CODE_DetailsLabel"));
		Assert.Equal("TEXT_CheckPointLabel", Text("SaveGameScreen/SaveGameSlots/1/STATES/UNSELECTED/AutoSaveLabel"));
		Assert.Null(UI("SaveGameScreen/SaveGameSlots/2"));
	}

	[Fact]
	public void ConfirmQuitSavesThenQuits()
	{
		BootCampaign();
		GameObject dialog = new GameObject("ConfirmQuitDialog");
		Child(dialog, "MessageLabel").AddComponent<UILabel>();
		ConfirmQuitDialog quit = dialog.AddComponent<ConfirmQuitDialog>();
		Button(dialog, "Yes", "OnYesClicked");
		// Init must pause time at a time scale of 0.
		quit.Init();
		Assert.Equal(0f, Time.timeScale);

		// Yes saves before quitting: four steps later a quit is requested and slot 0 holds an
		// autosave.
		UICamera.HostClick(dialog.transform.Find("Yes").gameObject);
		Engine.Step(4);
		Assert.True(Engine.QuitRequested);
		Assert.True(SaveGameManager.Instance().GetSlotDescriptorByIndex(0).isAutoSave);
	}

	[Fact]
	public void ASignalReachesADataClassPrivateSlot()
	{
		BootCampaign();

		// The signal carries London's location data, and the progression data's private slot
		// counts one mission played.
		SigslotController.SendSignal("OnMissionFinished", GlobeDataController.Instance().GetLocationData(0));

		Assert.Equal(1, InGameProgressionData.Instance().GetNumMissionsPlayed());
	}

	/// <summary>
	/// Boots to the front end with two cities, as the globe scene's locations would add them.
	/// </summary>
	private static void BootCampaign()
	{
		FlowController.Instance().BootGame();
		// Steps after the boot and after loading the front end give the started objects frames to
		// run.
		Engine.Step(3);
		GlobeDataController.Instance().FindOrCreateGlobeLocationData(0, "London", eLocale.CITY, Quaternion.identity, Vector3.zero);
		GlobeDataController.Instance().FindOrCreateGlobeLocationData(1, "Paris", eLocale.CITY, Quaternion.identity, Vector3.zero);
		FlowController.Instance().LoadFrontEnd();
		Engine.Step(3);
	}

	/// <summary>
	/// The save screen and the dialogs that it pushes, under the front end's screen manager, with
	/// the slot prefab and the buttons that send the selector its messages; pushed, so it lists
	/// the slots.
	/// </summary>
	private static void MakeSaveScreen()
	{
		GameObject screens = FEScreenManager.Instance().gameObject;
		GameObject yesNo = Child(screens, "YesNoDialog");
		yesNo.AddComponent<YesNoDialog>();
		Child(yesNo, "MessageLabel").AddComponent<UILabel>();
		Button(yesNo, "Yes", "OnYesClicked");
		Button(yesNo, "No", "OnNoClicked");
		// Both dialogs start inactive, as screens not yet pushed.
		yesNo.SetActive(false);
		GameObject continueDialog = Child(screens, "ContinueDialog");
		continueDialog.AddComponent<ContinueDialog>();
		Child(continueDialog, "MessageLabel").AddComponent<UILabel>();
		continueDialog.SetActive(false);

		// Each row comes from this prefab: a STATES state machine with SELECTED and UNSELECTED
		// children, each holding the four labels whose paths Text reads.
		GameObject slot = Engine.NewPrefab("SaveGameSlot");
		GameObject states = Child(slot, "STATES");
		states.AddComponent<SimpleStateMachine>();
		foreach (string state in new string[] { "SELECTED", "UNSELECTED" })
		{
			GameObject stateObject = Child(states, state);
			foreach (string label in new string[] { "CODE_DetailsLabel", "CODE_Date", "CODE_Time", "AutoSaveLabel" })
			{
				Child(stateObject, label).AddComponent<UILabel>();
			}
		}
		slot.AddComponent<PauseWidget_SaveGameSlot>();

		GameObject screen = Child(screens, "SaveGameScreen");
		// Rows are reached below as SaveGameSlots/0, SaveGameSlots/1 and so on.
		Child(screen, "SaveGameSlots").AddComponent<GridPopulator>().m_itemPrefab = slot;
		screen.AddComponent<PauseWidget_SaveGameSelector>();
		// Each button is named after the message it sends, so UI("SaveGameScreen/OnLoadClicked")
		// clicks the load handler.
		foreach (string message in new string[] { "OnLoadClicked", "OnSaveAutoName", "OnDeleteClicked" })
		{
			Button(screen, message, message);
		}
		FEScreenManager.Instance().PushScreen("SaveGameScreen");
	}

	/// <summary>
	/// Adds a named child whose UIButtonMessage sends message to target, the parent, when clicked.
	/// </summary>
	private static void Button(GameObject target, string name, string message)
	{
		UIButtonMessage button = Child(target, name).AddComponent<UIButtonMessage>();
		button.target = target;
		button.functionName = message;
	}

	/// <summary>
	/// A part of a screen, by its path under the screen manager; null once gone.
	/// </summary>
	private static GameObject UI(string path)
	{
		Transform found = FEScreenManager.Instance().transform.Find(path);
		return (found != null) ? found.gameObject : null;
	}

	/// <summary>
	/// When the path is missing, UI returns null and this line throws NullReferenceException.
	/// </summary>
	private static string Text(string path)
	{
		return UI(path).GetComponent<UILabel>().text;
	}

	private string SavePath(int uid)
	{
		// Files are named by uid, so SavePath(3) ends in SaveGames/3.sav. The method is an
		// instance method because m_dataPath belongs to the test object.
		return Path.Combine(m_dataPath, "SaveGames", uid + ".sav");
	}

	private string SavedData(int uid)
	{
		// Only the data property is compared, so descriptor fields may differ between two saves of
		// one state. GetRawText returns a string that outlives the disposed document.
		using (JsonDocument file = JsonDocument.Parse(File.ReadAllText(SavePath(uid))))
		{
			return file.RootElement.GetProperty("data").GetRawText();
		}
	}
}
