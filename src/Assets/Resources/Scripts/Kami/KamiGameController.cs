/*
 * Connects the shared game controller's buttons and level flow to KamiGame. It loads and
 * decompresses the current level, shows the guide on guide levels, and routes hint, reset and skip
 * actions. It reports completion after the success animation ends.
 */
using Hyper;

namespace Kami
{
    public class KamiGameController : BaseGameController
    {
        public KamiGame kamiGame;

        protected override void InitLevel()
        {
            KamiLevelZip data = BaseLevelHelper<KamiLevelZip>.GetLevelData();
            KamiLevel level = GameUtils.DecompressKamiLevel(data, kamiGame);

            kamiGame.SetLevelData(level);
            if (LevelManager.isGuideLevel())
            {
                kamiGame.ShowLevelGuide();
            }
        }

        //拥有所有的解法
        protected override void LevelHint(HUIEvent ev)
        {
            // The hint button stays disabled until ResetLevel enables it again.
            HUIEventHelper.SetGameHintButtonEnable(false);
            kamiGame.ShowGameHint();
        }

        //重置游戏
        protected override void ResetLevel(HUIEvent ev)
        {
            HUIEventHelper.SetGameHintButtonEnable(true);
            kamiGame.ResetGame();

        }

        protected override void SkipGuide(HUIEvent ev)
        {
            kamiGame.HideLevelGuide();
        }
        protected override void Undo(HUIEvent ev)
        {
        }

        void Start()
        {
            kamiGame.gameSuccessEvent += OnGameSuccess;
            kamiGame.successAnimEnd += OnGameSuccessAnimEnd;
            // Invoked by name after 0.05 s, so InitLevel has to keep its name.
            Invoke("InitLevel", 0.05f);
        }

        private void OnGameSuccess()
        {
            // Game buttons are disabled as soon as the board is solved.
            HUIEventHelper.DisableGameViewButtons();
            kamiGame.HideLevelGuide();
        }

        private void OnGameSuccessAnimEnd()
        {
            LevelManager.levelComplete();
        }
    }
}
