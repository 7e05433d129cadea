/*
 * Keeps the level list in memory and in a JSON file under the app's persistent data folder, loaded
 * once in Start. AppendLevelData writes to disk at once; other changes, made through DeleteLevel
 * or on the list from GetLevelList, reach disk only when SaveLevelData runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace UnrollBall {
	public class LevelDataHelper : MonoBehaviour {

		private UnrollBallLevelList levelList;
		private string levelFileName;

		private void Start( ) {
			string path = System.IO.Directory.GetCurrentDirectory();
			path = Application.persistentDataPath;
			levelFileName = System.IO.Path.Combine(path, "UnrollBall_levels/UnrollBall_section_.json");

			string jsonStr = null;
			// A missing file is created empty, and an empty file gives an empty list instead of
			// being parsed.
			if(File.Exists(levelFileName)) {
				jsonStr = File.ReadAllText(levelFileName);
			}
			else {
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(levelFileName));
				File.Create(levelFileName).Close();
			}
			LogUtil.Log("levelFileName:" + levelFileName);
			if(!string.IsNullOrEmpty(jsonStr)) {
				levelList = JsonUtility.FromJson<UnrollBallLevelList>(jsonStr);
			}
			else {
				levelList = new UnrollBallLevelList();
				levelList.list = new List<UnrollBallLevel>( );
			}
		}


		public void AppendLevelData(UnrollBallLevel level) {
			levelList.list.Add(level);
			string json = JsonUtility.ToJson(levelList);
			File.WriteAllText(levelFileName, json);
		}

		public void SaveLevelData() {
			string json = JsonUtility.ToJson(levelList);
			File.WriteAllText(levelFileName, json);
		}

		public void DeleteLevel(int index) {
			levelList.list.RemoveAt(index);
		}

		public int GetLevelCount() {
			return levelList.list.Count;
		}

		public List<UnrollBallLevel> GetLevelList() {
			// The live list, not a copy, so callers' edits show up in later reads and saves.
			return levelList.list;
		}

		public UnrollBallLevel GetLevelData(int index) {
			return levelList.list[index];
		}
	}
}
