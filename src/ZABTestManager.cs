/*
 * Keeps the player's A/B test group and a server-sent table config in PlayerPrefs. Init restores
 * both, putting a player who already has a user data file but no stored group in group 0, while a
 * new player gets a group from GetGroup, hashed from the UUID. LoadConfigFromServer stores a newer
 * config, and AddDynCfgTask later turns each stored table into a queued load. DebugAddGroup cycles
 * the group and clears the stored config.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class ZABTestManager : Singleton<ZABTestManager> {
	private readonly string LOCAL_GROUP = "local.group";
	private readonly string DY_CFG_VERSION = "dy.cfg.version";
	private readonly string DY_CFG_TABLES = "dy.cfg.tables";
	private int _dyConfigVersion;
	private int _group = -1;//同个客户端组应该不变

	public void Init()
	{
		_dyConfigVersion = PlayerPrefs.GetInt(DY_CFG_VERSION, 0);
		_group = PlayerPrefs.GetInt(LOCAL_GROUP, -1);
		if (File.Exists(ZUserData.USERDATA_FILE_NAME) && _group == -1) {
			//original users, without local config, set to default group.
			Debug.Log("old user exist and no group, set group to 0");
			_group = 0;
			PlayerPrefs.SetInt(LOCAL_GROUP, _group);
		}

		Debug.Log("local dync version :" + _dyConfigVersion);
	}

	public void AddDynCfgTask(Queue<System.Action> tasks)
	{
		var tablesStr = PlayerPrefs.GetString(DY_CFG_TABLES, string.Empty);
		if (_dyConfigVersion>0) {
			try {
				var configs = new JSONObject(tablesStr);
				if (configs !=null && configs.type == JSONObject.Type.OBJECT) {
					var keys = configs.keys;
					foreach (var key in keys) {
						// Each task loads one table by key, its text being that field's JSON; the
						// foreach variable is fresh per iteration, so every delegate sees its own
						// key.
						tasks.Enqueue(delegate {
							var txt = configs.GetField(key).ToString();
							ZTableManager.Instance.LoadOneTable(key, txt);
						});
					}
				}
			} catch (System.Exception e) {
				Debug.LogError("Load local configs with error : "  + e.Message);
			}
		}
	}

	public int GetDynVersion() {
		return _dyConfigVersion;
	}

	public int GetGroup() {
		if (_group == -1) {
			var uuid = ZPlatformUtils.Instance.GetUUID();
			var hash = GameUtils.HashString(uuid);
			int total = 0;
			// Four equal weights give ranges 25, 50, 75, 100 and a total of 100; for a hash of
			// 1234, v is 34, the first range above it is 50, so the group is 1.
			var weights = new int[]{25,25,25,25};
			var ranges = new int[weights.Length];
			for (int i = 0; i < weights.Length; i++) {
				total += weights[i];
				ranges[i] = total;
			}
			_group = 0;
			var v = hash % total;
			for (int i = 0; i < ranges.Length; i++) {
				if (v < ranges[i]) {
					_group = i;
					break;
				}
			}
			PlayerPrefs.SetInt(LOCAL_GROUP, _group);
			return _group;
		} else {
			return _group;
		}
	}

	public int DebugAddGroup() {
		_group = (_group+1)%4;
		ZTableManager.Instance.LoadTables("Tables/"+_group+"/");

		var list = ZTableManager.Instance.GetString().entries;
		for (int i = 0; i < list.Count; i++) {
			var row = list[i].strCol;
			// Columns from index 2 are unescaped: two backslashes followed by n become a line
			// break, and a backslash before a quote is dropped.
			for (int j = 2; j < row.Length; j++) {
				if (!string.IsNullOrEmpty(row[j])) {
					row[j] = row[j].Replace("\\\\n", "\n");
					row[j] = row[j].Replace("\\\"", "\"");
				}
			}
		}

		PlayerPrefs.SetInt(LOCAL_GROUP, _group);
		// With the version back at 0, AddDynCfgTask queues nothing and the next server config with
		// any version above 0 is stored.
		PlayerPrefs.SetInt(DY_CFG_VERSION, 0);
		PlayerPrefs.SetString(DY_CFG_TABLES, string.Empty);
		return _group;
	}

	public bool LoadConfigFromServer(JSONObject content)
	{
		if (content == null ||content.type != JSONObject.Type.OBJECT) {
			return false;
		}
		try {
			int version = 0;
			content.GetField(ref version, "dynVersion");
			GetEventComp().Send(GameEvents.DebugSetValue.Create("dynCfg", "server:" + version + "  local:" + _dyConfigVersion));
			// Only a strictly newer version is stored; an equal or lower one keeps the local
			// config and still returns true.
			if (version > _dyConfigVersion) {
				var tables = content.GetField("config");
				_dyConfigVersion = version;
				PlayerPrefs.SetInt(DY_CFG_VERSION, _dyConfigVersion);
				PlayerPrefs.SetString(DY_CFG_TABLES, tables.ToString());
			}
		} catch (System.Exception e) {
			Debug.LogError("Load config from server error: " + e.Message);
			return false;
		}
		return true;
	}
}
