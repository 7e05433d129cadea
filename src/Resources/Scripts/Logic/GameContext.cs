/*
 * Context that opens the game view, either empty or with a section name and level ID.
 */
namespace Hawk
{
	public class GameContext : BaseContext
	{
	    public string SectionName;
        public int LevelId;

		public GameContext() : base(Hawk.UIType.GameView)
		{
		}

        public GameContext(string sectionName, int levelId) : base(Hawk.UIType.GameView)
        {
            SectionName = sectionName;
            LevelId = levelId;
        }
	}
}
