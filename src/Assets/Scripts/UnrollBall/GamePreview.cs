/*
 * Browses the level list held by a LevelDataHelper on the same object: levelIndex picks a level,
 * and ChangeLevelData hands it to the game and refreshes the label and dropdowns. Navigation,
 * deletion and reordering all change levelIndex and then call ChangeLevelData; deletion and
 * reordering also write the list back to disk.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

namespace UnrollBall {
	public class GamePreview : MonoBehaviour {

		public UnrollBallGame game;
		public Text textLevel;
		public Dropdown levelDropdown;
		public Dropdown levelOrderDropdown;
		public GameObject levelPanel;

		private int levelIndex;
		private LevelDataHelper levelDataHelper;
		private List<Dropdown.OptionData> levelOptions = new List<Dropdown.OptionData>( );

		private void Start( ) {
			levelDataHelper = GetComponent<LevelDataHelper>();
			// The level list is created in LevelDataHelper's Start, so level counts are read only
			// after this short delay rather than here.
			Invoke("InitLevel", 0.1f);
			levelDropdown.onValueChanged.AddListener(OnLevelChanged);
		}

		private void OnLevelChanged(int value) {
			levelIndex = value;
			ChangeLevelData();
		}

		/// <summary>
		/// Swaps the current level with the one at value in the helper's live list, moves to the
		/// new slot and saves. Example: current index 1 and value 3 swap the second and fourth
		/// levels and leave index 3.
		/// </summary>
		private void OnLevelOrderChanged(int value) {
			if(value == levelIndex) {
				return;
			}
			List<UnrollBallLevel> levels = levelDataHelper.GetLevelList();
			UnrollBallLevel temp = levels[levelIndex];
			UnrollBallLevel other = levels[value];
			levels[value] = temp;
			levels[levelIndex] = other;

			levelIndex = value;
			ChangeLevelData();

			levelDataHelper.SaveLevelData();
		}

		private void InitLevel( ) {
			int levelCount = levelDataHelper.GetLevelCount();
			if(levelCount > 0) {
				// Opens on the newest level.
				levelIndex = levelCount - 1;
				ChangeLevelData( );
			} else {
				UpdateLevelText( );
			}
		}

		public void Back() {
			SceneManager.LoadScene("UnrollBallLevelGenerator");
		}

		public void PrevLevel() {
			if(levelIndex - 1 >= 0) {
				levelIndex--;
				ChangeLevelData( );
			}
		}

		public void NextLevel() {
			if(levelIndex + 1 < levelDataHelper.GetLevelCount()) {
				levelIndex++;
				ChangeLevelData( );
			}
		}

		public void LevelHints() {
			game.ShowLevelHint( );
		}

		public void ResetLevel() {
			game.ClearHintItems( );
			game.ResetLevel( );
		}

		/// <summary>
		/// Keeps the index unless the last level is deleted, in which case it steps back one.
		/// Example: with 3 levels, deleting index 0 stays on 0, now the former second level;
		/// deleting index 2 moves to 1; deleting the only level leaves 0 with nothing to show.
		/// </summary>
		public void DeleteCurrentLevel() {
			int levelCount = levelDataHelper.GetLevelCount();
			if(levelCount > 0) {
				int newLevelIndex = levelIndex;
				int maxLevelIndex = levelCount - 1;
				if(levelIndex == maxLevelIndex) {
					if(maxLevelIndex > 0) {
						newLevelIndex = maxLevelIndex - 1;
					}
					else {
						newLevelIndex = 0;
					}
				}

				levelDataHelper.DeleteLevel(levelIndex);
				levelIndex = newLevelIndex;

				ChangeLevelData( );

				levelDataHelper.SaveLevelData( );
			}
		}

		public void AdjustLevelOrder() {
			levelPanel.SetActive(true);

			levelOrderDropdown.options = levelOptions;
			levelOrderDropdown.value = levelIndex;
			levelOrderDropdown.RefreshShownValue( );
		}

		private void ChangeLevelData( ) {
			int levelCount = levelDataHelper.GetLevelCount();
			if(levelCount > 0) {
				UnrollBallLevel data = levelDataHelper.GetLevelData(levelIndex);
				game.SetLevelData(data);
			}
			else {
				game.SetLevelData(null);
			}

			UpdateLevelText( );
		}

		private void UpdateLevelText() {
			int levelCount = levelDataHelper.GetLevelCount();
			if(levelCount > 0) {
				textLevel.text = String.Format("Level:{0}/{1}", levelIndex + 1, levelCount);
				// Options are rebuilt only when the count has changed; this same list also feeds
				// levelOrderDropdown in AdjustLevelOrder, and labels are 1-based.
				if(levelOptions.Count != levelCount) {
					levelOptions.Clear( );
					for(int i = 0; i < levelCount; i++) {
						levelOptions.Add(new Dropdown.OptionData( (i + 1).ToString( ) ));
					}

					levelDropdown.options = levelOptions;
				}

				// Setting a different value raises onValueChanged, which calls OnLevelChanged with
				// this same index and loads the level once more before the values match.
				levelDropdown.value = levelIndex;
				levelDropdown.RefreshShownValue( );
			}
			else {
				textLevel.text = String.Format("Level:{0}/{1}", 0, 0);
				levelOptions.Clear();
				levelOrderDropdown.ClearOptions();
				levelDropdown.ClearOptions( );
			}
		}

		public void CloseLevelPanel() {
			levelPanel.SetActive(false);
		}

		public void ReorderLevel() {
			OnLevelOrderChanged(levelOrderDropdown.value);
			CloseLevelPanel( );
		}

		public void CheckLevelConnection() {
			game.CheckLevelConnection();
		}
	}
}
