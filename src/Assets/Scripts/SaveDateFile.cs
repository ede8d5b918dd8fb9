/*
 * Saves and restores game save slots as JSON files under the application data folder, with one
 * folder per slot id and one file for each part of the game state held by DateFile. Callers
 * request a save by raising a flag through SaveGameDate or SaveNewWorldDate, and LateUpdate then
 * starts background threads that fill each DateFile part and write it to a temporary "~" file.
 * Once both slot-save threads report done, EnsureFiles moves all eight temporary files into place,
 * while world data, system settings and new-game settings are renamed into place right after
 * writing. Loaders read the current ".twV0" file, or fall back to an older ".tw" file that is
 * decrypted before parsing.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using Newtonsoft;
using Newtonsoft.Json;
using DG.Tweening;

/// <summary>
/// Awake overwrites the static instance, so when several of these components exist the last one to
/// wake is the one other code reaches.
/// </summary>
public class SaveDateFile : MonoBehaviour
{
	public static SaveDateFile instance;
	/// <summary>
	/// Slot id used by every save method and by EnsureFiles through Dirpath(); the loaders take an
	/// explicit id instead.
	/// </summary>
	public int dateId;
	/// <summary>
	/// Root folder for all save paths; Awake sets it to Application.dataPath, so save folders sit
	/// beside the game data.
	/// </summary>
	public string datePath;
	/// <summary>
	/// Each part's file name begins with a slash so it appends directly to a folder path; Awake
	/// assigns all of these, replacing any values set in the Inspector.
	/// </summary>
	public string saveDateName;
	public string GameSettingName;
	public string homeBuildingName;
	public string PlaceResourceName;
	public string WorldDateName1;
	public string WorldDateName2;
	public string WorldDateName3;
	public string WorldDateName4;
	public string SystemSettingName;
	public string NewGameSettingName;
	public string actorLifeName;
	/// <summary>
	/// Extension of the current format, read as plain JSON; the ".tw" extension used in the
	/// loaders' fallback marks files read with decryption.
	/// </summary>
	public string saveVersionName;

	/// <summary>
	/// When true, every path uses the SaveFiles_test folder instead of SaveFiles.
	/// </summary>
	[NonSerialized]
	public bool testBranch = false;
	/// <summary>
	/// Raised by SaveGameDate and cleared by the next LateUpdate, so several requests within one
	/// frame produce a single save.
	/// </summary>
	[NonSerialized]
	public bool saveSaveDate = false;
	[NonSerialized]
	public bool saveWorldDate = false;
	/// <summary>
	/// Set by the UpdateSave1 thread once its four files are written; LateUpdate waits for this
	/// flag and saveSaveDateOK2 together before committing.
	/// </summary>
	[NonSerialized]
	public bool saveSaveDateOK1 = false;
	[NonSerialized]
	public bool saveSaveDateOK2 = false;
	void Awake()
	{
		instance = this;
		datePath = Application.dataPath;
		saveDateName = "/TW_Save_Date_0";
		GameSettingName = "/TW_Save_Date_1";
		homeBuildingName = "/TW_Save_Date_2";
		PlaceResourceName = "/TW_Save_Date_3";
		WorldDateName1 = "/TW_Save_Date_4";
		WorldDateName2 = "/TW_Save_Date_5";
		WorldDateName3 = "/TW_Save_Date_6";
		WorldDateName4 = "/TW_Save_Date_7";
		actorLifeName = "/TW_Save_Date_8";
		SystemSettingName = "/Game_Setting";
		NewGameSettingName = "/New_Setting";
		saveVersionName = ".twV0";
		// Runs after datePath is set, although CopySaveFilesToTest builds its own paths from
		// Application.dataPath.
		CopySaveFilesToTest();
	}

	/// <summary>
	/// Only raises a flag; the write happens on a background thread started from LateUpdate, not
	/// during this call.
	/// </summary>
	public void SaveNewWorldDate()
	{
		saveWorldDate = true;
	}
	public void SaveGameDate()
	{
		saveSaveDate = true;
	}

	/// <summary>
	/// Passing -1 or nothing uses the current dateId; for example, with testBranch false and dateId
	/// 3 the result is datePath + "/SaveFiles/Date_3".
	/// </summary>
	string Dirpath(int _dateId = -1)
	{
		if (_dateId == -1)
		{
			_dateId = dateId;
		}
		return string.Format("{0}/SaveFiles{1}/Date_{2}", datePath, GetSaveFilesSuffix(), _dateId);
	}

	/// <summary>
	/// Writes only the temporary "~" path; EnsureFiles later replaces the real file. A leftover
	/// temporary file from an earlier unfinished save is deleted first.
	/// </summary>
	void SaveSaveDate()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + saveDateName + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		// The timestamp is stored on DateFile.instance before the SaveDate is created and filled.
		DateFile.instance.playTime = DateTime.Now.ToString("yyyy - MM - dd   [ HH : mm ]");
		DateFile.SaveDate saveDate = new DateFile.SaveDate();
		saveDate.FillDate();
		SetData(pathName, saveDate);
	}

	/// <summary>
	/// Same temporary-file pattern as SaveSaveDate; the real file is replaced by EnsureFiles.
	/// </summary>
	void SaveGameSetting()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + GameSettingName + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		DateFile.GameSetting gameSetting = new DateFile.GameSetting();
		gameSetting.FillDate();
		SetData(pathName, gameSetting);
	}

	void SaveHomeBuildingDate()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + homeBuildingName + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		DateFile.HomeBuildingDate homeBuildingDate = new DateFile.HomeBuildingDate();
		homeBuildingDate.FillDate();
		SetData(pathName, homeBuildingDate);
	}

	void SaveWorldMapState()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + WorldDateName2 + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		DateFile.WorldMapState worldMapState = new DateFile.WorldMapState();
		worldMapState.FillDate();
		SetData(pathName, worldMapState);

	}

	void SaveWorldMapWorkState()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + WorldDateName4 + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		DateFile.WorldMapWorkState worldMapWorkState = new DateFile.WorldMapWorkState();
		worldMapWorkState.FillDate();
		SetData(pathName, worldMapWorkState);
	}

	void SavePlaceShowDate()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + WorldDateName3 + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		DateFile.PlaceShowDate placeShowDate = new DateFile.PlaceShowDate();
		placeShowDate.FillDate();
		SetData(pathName, placeShowDate);
	}

	void SavePlaceResource()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + PlaceResourceName + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		DateFile.PlaceResource resourceDate = new DateFile.PlaceResource();
		resourceDate.FillDate();
		SetData(pathName, resourceDate);
	}

	void SaveActorLife()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + actorLifeName + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		DateFile.ActorLife actorLifeDate = new DateFile.ActorLife();
		actorLifeDate.FillDate();
		SetData(pathName, actorLifeDate);
	}

	/// <summary>
	/// Unlike the slot parts, this file commits itself: after writing the "~" file it deletes the
	/// old file and moves the new one into place without waiting for EnsureFiles.
	/// </summary>
	void SaveWorldDate()
	{
		CreateDirectory(Dirpath());
		string pathName = Dirpath() + WorldDateName1 + saveVersionName + "~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		var pathName2 = Dirpath() + WorldDateName1 + saveVersionName;
		DateFile.WorldDate worldDate = new DateFile.WorldDate();
		worldDate.FillDate();
		SetData(pathName, worldDate);
		
		if (File.Exists(pathName2))
		{
			File.Delete(pathName2);
		}
		File.Move(pathName, pathName2);
	}

	/// <summary>
	/// Shared by all slots: stored directly in the SaveFiles folder rather than under a Date_
	/// folder, and written through SetSetting.
	/// </summary>
	public void SaveSystemSetting()
	{
		CreateDirectory(datePath + "/SaveFiles" + GetSaveFilesSuffix());
		string pathName = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{SystemSettingName}{saveVersionName}~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		var pathName2 = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{SystemSettingName}{saveVersionName}";
		DateFile.SystemSetting systemSetting = new DateFile.SystemSetting();
		systemSetting.FillDate();
		SetSetting(pathName, systemSetting);
		
		if (File.Exists(pathName2))
		{
			File.Delete(pathName2);
		}
		File.Move(pathName, pathName2);
	}

	/// <summary>
	/// Also shared by all slots and committed right after writing, in the same way as
	/// SaveSystemSetting.
	/// </summary>
	public void SaveNewGameSetting()
	{
		CreateDirectory(datePath + "/SaveFiles" + GetSaveFilesSuffix());
		string pathName = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{NewGameSettingName}{saveVersionName}~";
		if (File.Exists(pathName))
		{
			File.Delete(pathName);
		}
		var pathName2 = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{NewGameSettingName}{saveVersionName}";
		DateFile.NewGameSetting p = new DateFile.NewGameSetting();
		p.FillDate();
		SetData(pathName, p);
		
		if (File.Exists(pathName2))
		{
			File.Delete(pathName2);
		}
		File.Move(pathName, pathName2);
	}

	/// <summary>
	/// Tries the ".twV0" file as plain JSON first. If it is absent, it falls back to the ".tw"
	/// file, read with decryption, and returns null when neither exists. GetData can skip both
	/// modes when the file begins with one of its markers.
	/// </summary>
	public DateFile.SaveDate LoadSaveDate(int _dateId)
	{
		string pathName = Dirpath(_dateId) + saveDateName + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.SaveDate saveDate = (DateFile.SaveDate)GetData(pathName, typeof(DateFile.SaveDate), false);
			return saveDate;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + saveDateName + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.SaveDate saveDate2 = (DateFile.SaveDate)GetData(pathName2, typeof(DateFile.SaveDate), true);
			return saveDate2;
		}
	}

	/// <summary>
	/// Same lookup order as LoadSaveDate: current file, then the older ".tw" file, then null.
	/// </summary>
	public DateFile.GameSetting LoadGameSetting(int _dateId)
	{
		string pathName = Dirpath(_dateId) + GameSettingName + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.GameSetting gameSetting = (DateFile.GameSetting)GetData(pathName, typeof(DateFile.GameSetting), false);
			return gameSetting;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + GameSettingName + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.GameSetting gameSetting2 = (DateFile.GameSetting)GetData(pathName2, typeof(DateFile.GameSetting), true);
			return gameSetting2;
		}
	}

	public DateFile.HomeBuildingDate LoadHomeBuildingDate(int _dateId)
	{
		string pathName = Dirpath(_dateId) + homeBuildingName + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.HomeBuildingDate data = (DateFile.HomeBuildingDate)GetData(pathName, typeof(DateFile.HomeBuildingDate), false);
			return data;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + homeBuildingName + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.HomeBuildingDate data2 = (DateFile.HomeBuildingDate)GetData(pathName2, typeof(DateFile.HomeBuildingDate), true);
			return data2;
		}
	}

	/// <summary>
	/// World data uses the same two-step lookup; its file is the one SaveWorldDate renames into
	/// place immediately.
	/// </summary>
	public DateFile.WorldDate LoadWorldDate(int _dateId)
	{
		string pathName = Dirpath(_dateId) + WorldDateName1 + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.WorldDate data = (DateFile.WorldDate)GetData(pathName, typeof(DateFile.WorldDate), rijndeal: false);
			return data;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + WorldDateName1 + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.WorldDate data2 = (DateFile.WorldDate)GetData(pathName2, typeof(DateFile.WorldDate), true);
			return data2;
		}
	}
	public DateFile.WorldMapState LoadWorldMapState(int _dateId)
	{
		string pathName = Dirpath(_dateId) + WorldDateName2 + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.WorldMapState data = (DateFile.WorldMapState)GetData(pathName, typeof(DateFile.WorldMapState), rijndeal: false);
			return data;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + WorldDateName2 + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.WorldMapState data2 = (DateFile.WorldMapState)GetData(pathName2, typeof(DateFile.WorldMapState), true);
			return data2;
		}
	}
	public DateFile.WorldMapWorkState LoadWorldMapWorkState(int _dateId)
	{
		string pathName = Dirpath(_dateId) + WorldDateName4 + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.WorldMapWorkState data = (DateFile.WorldMapWorkState)GetData(pathName, typeof(DateFile.WorldMapWorkState), rijndeal: false);
			return data;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + WorldDateName4 + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.WorldMapWorkState data2 = (DateFile.WorldMapWorkState)GetData(pathName2, typeof(DateFile.WorldMapWorkState), true);
			return data2;
		}
	}

	public DateFile.PlaceShowDate LoadPlaceShowDate(int _dateId)
	{
		string pathName = Dirpath(_dateId) + WorldDateName3 + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.PlaceShowDate data = (DateFile.PlaceShowDate)GetData(pathName, typeof(DateFile.PlaceShowDate), rijndeal: false);
			return data;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + WorldDateName3 + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.PlaceShowDate data2 = (DateFile.PlaceShowDate)GetData(pathName2, typeof(DateFile.PlaceShowDate), true);
			return data2;
		}
	}

	/// <summary>
	/// Reads the file written by SavePlaceResource, which is stored under PlaceResourceName.
	/// </summary>
	public DateFile.PlaceResource LoadResource(int _dateId)
	{
		string pathName = Dirpath(_dateId) + PlaceResourceName + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.PlaceResource data = (DateFile.PlaceResource)GetData(pathName, typeof(DateFile.PlaceResource), rijndeal: false);
			return data;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + PlaceResourceName + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.PlaceResource data2 = (DateFile.PlaceResource)GetData(pathName2, typeof(DateFile.PlaceResource), true);
			return data2;
		}
	}

	public DateFile.ActorLife LoadActorLife(int _dateId)
	{
		string pathName = Dirpath(_dateId) + actorLifeName + saveVersionName;
		if (File.Exists(pathName))
		{
			DateFile.ActorLife data = (DateFile.ActorLife)GetData(pathName, typeof(DateFile.ActorLife), rijndeal: false);
			return data;
		}
		else
		{
			string pathName2 = Dirpath(_dateId) + actorLifeName + ".tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.ActorLife data2 = (DateFile.ActorLife)GetData(pathName2, typeof(DateFile.ActorLife), true);
			return data2;
		}
	}

	/// <summary>
	/// Takes no slot id because the file lives in the shared SaveFiles folder.
	/// </summary>
	public DateFile.NewGameSetting LoadNewGameSetting()
	{
		string pathName = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{NewGameSettingName}{saveVersionName}";
		if (File.Exists(pathName))
		{
			DateFile.NewGameSetting data = (DateFile.NewGameSetting)GetData(pathName, typeof(DateFile.NewGameSetting), rijndeal: false);
			return data;
		}
		else
		{
			string pathName2 = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{NewGameSettingName}.tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.NewGameSetting data2 = (DateFile.NewGameSetting)GetData(pathName2, typeof(DateFile.NewGameSetting), true);
			return data2;
		}
	}

	/// <summary>
	/// Both branches go through GetSetting, which never decrypts, so the older ".tw" file is read
	/// as plain JSON too.
	/// </summary>
	public DateFile.SystemSetting LoadSystemSetting()
	{
		string pathName = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{SystemSettingName}{saveVersionName}";
		if (File.Exists(pathName))
		{
			DateFile.SystemSetting data = (DateFile.SystemSetting)GetSetting(pathName, typeof(DateFile.SystemSetting));
			return data;
		}
		else
		{
			string pathName2 = $"{datePath}/SaveFiles{GetSaveFilesSuffix()}{SystemSettingName}.tw";
			if (!File.Exists(pathName2))
			{
				return null;
			}
			DateFile.SystemSetting data2 = (DateFile.SystemSetting)GetSetting(pathName2, typeof(DateFile.SystemSetting));
			return data2;
		}
	}

	/// <summary>
	/// Static, so one lock is shared by every SaveDateFile component; a second UpdateSave1 run
	/// waits until the first one finishes.
	/// </summary>
	private static object saveLockObject1 = new object();
	private void SaveThreadStart1()
	{
		// Background threads do not keep the process alive, so a save still running at quit can
		// stop with only "~" files written, and the real files are then left unchanged.
		System.Threading.Thread thread1 = new System.Threading.Thread(new System.Threading.ThreadStart(UpdateSave1));
		thread1.IsBackground = true;
		thread1.Start();
	}
	private void SaveThreadStart2()
	{
		Thread thread2 = new Thread(new ThreadStart(UpdateSave2));
		thread2.IsBackground = true;
		thread2.Start();
	}
	private void WorldThreadStart()
	{
		Thread thread2 = new Thread(new ThreadStart(UpdateWorld));
		thread2.IsBackground = true;
		thread2.Start();
	} 

	/// <summary>
	/// Writes the first four of the eight slot files, then reports completion through
	/// saveSaveDateOK1 and lowers the showSave counter that LateUpdate set to 2.
	/// </summary>
	private void UpdateSave1()
	{
		lock (saveLockObject1)
		{
			SaveGameSetting();
			SaveWorldMapState();
			SaveWorldMapWorkState();
			SaveSaveDate();
			saveSaveDateOK1 = true;
			DateFile.instance.showSave--;
		}
	}
	private static object saveLockObject2 = new object();
	/// <summary>
	/// Writes the other four slot files under its own lock, so it runs in parallel with
	/// UpdateSave1.
	/// </summary>
	private void UpdateSave2()
	{
		lock (saveLockObject2)
		{
			SaveHomeBuildingDate();
			SavePlaceShowDate();
			SavePlaceResource();
			SaveActorLife();
			saveSaveDateOK2 = true;
			DateFile.instance.showSave--;
		}
	}
	/// <summary>
	/// Locks on DateFile.instance itself, a different object from the two slot-save locks.
	/// </summary>
	private void UpdateWorld()
	{
		lock (DateFile.instance)
		{
			SaveWorldDate();
		}  
	}

	/// <summary>
	/// Runs on the main thread every frame: it starts any requested saves and, once both slot
	/// threads have finished, commits their temporary files. Clearing both OK flags before starting
	/// the threads stops a previous save's completion from causing an early commit.
	/// </summary>
	private void LateUpdate()
	{
		if (saveSaveDate)
		{
			saveSaveDate = false;
			DateFile.instance.showSave = 2;
			saveSaveDateOK1 = false;
			saveSaveDateOK2 = false;
			SaveThreadStart1();
			SaveThreadStart2();
		}
		if (saveSaveDateOK1 && saveSaveDateOK2)
		{
			// Flags are cleared before EnsureFiles so each save is committed only once.
			saveSaveDateOK1 = false;
			saveSaveDateOK2 = false;
			EnsureFiles();
		}
		if (saveWorldDate)
		{
			saveWorldDate = false;
			WorldThreadStart();
		}
	}

	/// <summary>
	/// Removes the whole slot folder recursively and does nothing if the slot has no folder.
	/// </summary>
	public void DeleteFile(int fileid)
	{
		string path = Dirpath(fileid);
		if (Directory.Exists(path))
		{
			Directory.Delete(path, true);
		}
	}

	/// <summary>
	/// The list matches the eight files written by UpdateSave1 and UpdateSave2; world data is left
	/// out because it commits itself. The first pass returns without renaming anything if any
	/// temporary file is missing, so an incomplete save leaves every real file as it was. The
	/// second pass deletes each real file and moves its temporary file over it.
	/// </summary>
	public void EnsureFiles() {
		var fileNames = new List<string>{GameSettingName, WorldDateName2, WorldDateName4, saveDateName, homeBuildingName, WorldDateName3, PlaceResourceName, actorLifeName };
		var filePathPrefix = Dirpath();
		var tempPaths = new string[fileNames.Count];
		var truePaths = new string[fileNames.Count];
		for (int i = 0; i < fileNames.Count; i++) {
			tempPaths[i] = filePathPrefix + fileNames[i] + saveVersionName + "~";
			truePaths[i] = filePathPrefix + fileNames[i] + saveVersionName;
			if (!File.Exists(tempPaths[i])) {
				return;
			}
		}

		for (int i = 0; i < fileNames.Count; i++) {
			var tempPath = tempPaths[i];
			var truePath = truePaths[i];
			if (File.Exists(truePath)) { 
				File.Delete(truePath);
			}

			File.Move(tempPath, truePath);
		}
	}

	void CreateDirectory(string fileName)
	{
		if (!Directory.Exists(fileName))
		{
			Directory.CreateDirectory(fileName);
		}
	}

	string SerializeObject(object pObject)
	{
		return JsonConvert.SerializeObject(pObject);
	}

	object DeserializeObject(string pString, Type pType)
	{
		return JsonConvert.DeserializeObject(pString, pType);
	}

	/// <summary>
	/// Creates or overwrites the file and writes the JSON text as UTF-8 without encryption,
	/// matching how ".twV0" files are read.
	/// </summary>
	void SetData(string fileName, object pObject)
	{
		string pString = SerializeObject(pObject);
		StreamWriter streamWriter = File.CreateText(fileName);
		streamWriter.Write(pString);
		streamWriter.Close();
	}

	/// <summary>
	/// Compares the first six bytes with two fixed markers. A match hands the raw bytes to the Load
	/// method of ActorLife or SaveDate and returns that object, whatever pType and rijndeal say.
	/// Any other content is read as text by _oldGetData.
	/// </summary>
	public object GetData(string fileName, Type pType, bool rijndeal = true)
	{
		var bytes = File.ReadAllBytes(fileName);       
		if (bytes[0] == '_' && bytes[1] == 'a' && bytes[2] == 'L' && bytes[3] == 'i' && bytes[4] == 'e' && bytes[5] == 'f') {
			var actorLife = new DateFile.ActorLife();
			actorLife.Load(bytes);
			return actorLife;
		} else if (bytes[0] == '_' && bytes[1] == 's' && bytes[2] == 'D' && bytes[3] == 'A' && bytes[4] == 'T' && bytes[5] == 'A') {
			var saveData = new DateFile.SaveDate();
			saveData.Load(bytes);
			return saveData;
		} else {
			return _oldGetData(fileName, pType, rijndeal);
		}
	}


	/// <summary>
	/// Decrypts the whole text only when rijndeal is true, then deserializes it to pType.
	/// </summary>
	public object _oldGetData(string fileName, Type pType, bool rijndeal)
	{
		StreamReader streamReader = File.OpenText(fileName);
		string pString = streamReader.ReadToEnd();
		if (rijndeal)
		{
			pString = RijndaelDecrypt(pString, "");
		}
		streamReader.Close();
		object result = DeserializeObject(pString, pType);
		return result;
	}


	/// <summary>
	/// Same as SetData; it is the writer paired with GetSetting for the system setting file.
	/// </summary>
	void SetSetting(string fileName, object pObject)
	{
		string pString = SerializeObject(pObject);
		StreamWriter streamWriter = File.CreateText(fileName);
		streamWriter.Write(pString);
		streamWriter.Close();
	}

	/// <summary>
	/// Reads plain JSON with no marker check and no decryption.
	/// </summary>
	public object GetSetting(string fileName, Type pType)
	{
		StreamReader streamReader = File.OpenText(fileName);
		string pString = streamReader.ReadToEnd();
		streamReader.Close();
		object result = DeserializeObject(pString, pType);
		return result;
	}

	/// <summary>
	/// Expects Base64 text. It decodes the text, decrypts it in ECB mode with PKCS7 padding using
	/// the UTF-8 bytes of pKey as the key, and returns the result as UTF-8 text.
	/// </summary>
	string RijndaelDecrypt(string pString, string pKey)
	{
		var utfKey = Encoding.UTF8.GetBytes(pKey);
		var cipherText = Convert.FromBase64String(pString);
		using (var rijndaelManaged = new RijndaelManaged() { Key = utfKey, Mode = System.Security.Cryptography.CipherMode.ECB, Padding = System.Security.Cryptography.PaddingMode.PKCS7 })
		{
			var transform = rijndaelManaged.CreateDecryptor();
			byte[] array = transform.TransformFinalBlock(cipherText, 0, cipherText.Length);
			return Encoding.UTF8.GetString(array);
		}
	}

	/// <summary>
	/// Appended to "SaveFiles" in every path, so the test branch never reads or writes the normal
	/// save folder.
	/// </summary>
	public string GetSaveFilesSuffix()
	{
		return testBranch ? "_test" : "";
	}

	/// <summary>
	/// Fills the test folder from the normal save folder once. It is skipped when testBranch is
	/// false, when the test folder already exists, or when there is nothing to copy.
	/// </summary>
	private void CopySaveFilesToTest()
	{
		if (!testBranch) return;

		var srcPath = $"{Application.dataPath}/SaveFiles";
		var destPath = $"{Application.dataPath}/SaveFiles_test";

		// Skip copy if target already exists
		if (Directory.Exists(destPath)) return;
		
		// Skip copy if source doesn't exist
		if (!Directory.Exists(srcPath)) return;
		
		// Delete target dir if copy fails
		if (!SaveFileCopyDir(srcPath, destPath)) Directory.Delete(destPath, true);
	}

	/// <summary>
	/// Copies folders recursively, skipping Unity .meta files and overwriting existing files, and
	/// joins paths with a backslash. Any exception is logged and returned as false, which makes the
	/// caller delete the target folder.
	/// </summary>
	private bool SaveFileCopyDir(string srcPath, string destPath)
	{
		try
		{
			var dir = new DirectoryInfo(srcPath);
			var fileinfo = dir.GetFileSystemInfos();
			foreach (var info in fileinfo)
			{
				if (info is DirectoryInfo)
				{
					Directory.CreateDirectory(destPath + "\\" + info.Name);
					if (!SaveFileCopyDir(info.FullName, destPath + "\\" + info.Name)) return false;
				}
				else
				{
					if (info.Name.EndsWith(".meta")) continue;
					File.Copy(info.FullName, destPath + "\\" + info.Name, true);
				}
			}
		}
		catch (Exception e) { Debug.Log(e); return false; }

		return true;
	}
}
