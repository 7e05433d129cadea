/*
 * Preview screen that plays stored Kami levels. It connects a shared preview panel's back,
 * level-change, hint and undo events to a KamiGame and to the level data helper, and it shows a
 * success toast once the win animation ends. Handlers are attached in Awake and detached in
 * OnDestroy, so neither the panel nor the game keeps references to a destroyed controller.
 */
using Hawk;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Kami
{

    public class KamiLevelPreviewController : MonoBehaviour
    {
        public BaseLevelPreviewController baseLevelPreview;
        public KamiLevelDataHelper levelDataHelper;
        public KamiGame kamiGame;

        void Awake()
        {
            baseLevelPreview.backEvent += Back;
            baseLevelPreview.levelDataChangeEvent += ChangeLevelData;
            baseLevelPreview.levelHintEvent += ShowLevelHint;
            baseLevelPreview.levelUndoEvent += Undo;
            // The panel is given the same data helper that this controller reads from.
            baseLevelPreview.levelDataHelper = levelDataHelper;

            kamiGame.gameSuccessEvent += OnGameSuccess;
            kamiGame.successAnimEnd += OnGameSuccessAnimEnd;
        }

        void OnDestroy()
        {
            baseLevelPreview.backEvent -= Back;
            baseLevelPreview.levelDataChangeEvent -= ChangeLevelData;
            baseLevelPreview.levelHintEvent -= ShowLevelHint;
            baseLevelPreview.levelUndoEvent -= Undo;

            kamiGame.gameSuccessEvent -= OnGameSuccess;
            kamiGame.successAnimEnd -= OnGameSuccessAnimEnd;
        }

        void Start()
        {
        }

        public void Undo()
        {
            kamiGame.Undo();
        }

        public void ShowLevelHint()
        {
            kamiGame.ShowGameHint();
        }

        public void Back()
        {
            // Returns to the editor scene.
            SceneManager.LoadScene("KamiLevelGenerator");
        }

        public void ChangeLevelData(int index)
        {
            int count = levelDataHelper.GetLevelCount();
            // When levels are stored, the one at index is decompressed against the game; when none
            // are stored, the game receives null.
            if (count > 0)
            {
                KamiLevelZip kamiLevelZip = levelDataHelper.GetLevelData(index);
                KamiLevel kamiLevel = GameUtils.DecompressKamiLevel(kamiLevelZip, kamiGame);
                kamiGame.SetLevelData(kamiLevel);
            }
            else
            {
                kamiGame.SetLevelData(null);
            }
        }
        private void OnGameSuccess()
        {
        
        }
        /// <summary> 游戏过关动画结束 </summary>
        private void OnGameSuccessAnimEnd()
        {
            baseLevelPreview.ShowToast("Success");
        }
    }
}
