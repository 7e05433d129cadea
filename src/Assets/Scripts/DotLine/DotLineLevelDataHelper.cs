/*
 * Gives the shared level-data helper the dot-line levels JSON path.
 */
namespace DotLine
{
    public class DotLineLevelDataHelper : BaseLevelDataHelper<DotLineLevel>
    {

        public override string GetLevelDataName()
        {
            return "DotLine_levels/DotLine_section_.json";
        }
    }
}
