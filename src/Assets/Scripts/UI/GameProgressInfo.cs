/*
 * Fills a progress card for one game type on Start: icon, localized title, completed-section
 * count, completed-level count with a fill bar, and one cup per section. Section and level totals
 * come from Hawk.GameConfig, and completion comes from GameData. A section counts as completed
 * when its stored completed-level count equals the configured level count for that section.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class GameProgressInfo : MonoBehaviour {
    public GameType gameType;
    public Image gameIcon;

    public Image progressImage;


    public Text gameTitle;
    public Text sectionDes;
    public Text levelProgressDes;

    public GameObject sectionsCupContent;
    public Sprite[] gameIcons;
    public GameObject sectionCupItemPrefb;


	// Use this for initialization
	void Start () {
        init();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void init() {
      
        int sectionTotalCount = Hawk.GameConfig.GetSections(gameType).Count;
        System.Collections.Generic.List<int> completedSectionIndexs = GetAllCompletedSectionIndexs(gameType);

        gameIcon.sprite = GetSprite(LocalGlobalSetting.UIGameInfo.TryGet(gameType).IcoName);
        gameTitle.text = Hawk.GameConfig.GetLocalDisplayName(gameType);

        sectionDes.text = completedSectionIndexs.Count + " / " + sectionTotalCount;


        int allCompletedLevelsCount = GameData.GetAllCompletedLevelsCount(gameType);
        int allLevelsCount = Hawk.GameConfig.GetLevelsCount(gameType);

        levelProgressDes.text =  GameData.GetAllCompletedLevelsCount(gameType) + "/" + Hawk.GameConfig.GetLevelsCount(gameType);
        // Multiplying by 1f forces float division, so 30 of 120 levels gives 0.25 rather than 0.
        // With zero configured levels, the division is by 0f and yields NaN or infinity instead of
        // throwing.
        progressImage.fillAmount = allCompletedLevelsCount / (allLevelsCount * 1f);

        // Cups are marked by position, not by which sections were completed: with 3 completed
        // sections, cups 0, 1 and 2 show as won whatever their section indices.
        for (int i = 0; i < sectionTotalCount; i++) {

                GameObject cup = GameObject.Instantiate(sectionCupItemPrefb);
                cup.transform.SetParent(sectionsCupContent.transform);
                cup.transform.localScale = Vector3.one;
                Vector3 sp = cup.transform.localPosition;
                // Only z is reset, which keeps the x and y from the layout after parenting.
                cup.transform.localPosition = new Vector3(sp.x, sp.y, 0);
                SectionCupItem cupItem = cup.GetComponent<SectionCupItem>();
                cupItem.setCup(i < completedSectionIndexs.Count);
        }

    }

    /// <summary>
    /// Linear search by asset name. It returns null when no icon matches, which leaves gameIcon
    /// without a sprite.
    /// </summary>
    public Sprite GetSprite(string spriteName) {
        for (int i = 0; i < gameIcons.Length; i++) {
            if (gameIcons[i].name == spriteName) {
                return gameIcons[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Across every progress record for gameType, collects the list positions of sections whose
    /// completed-level count matches the configured count. Sections whose Id is not found in the
    /// config are skipped. The indices are positions within each record's list, so several records
    /// can add the same index.
    /// </summary>
    private static System.Collections.Generic.List<int> GetAllCompletedSectionIndexs(GameType gameType)
    {
        System.Collections.Generic.List<int> ret = new System.Collections.Generic.List<int>();

        System.Collections.Generic.List<GameSectionsData> gameSections = GameData.Instance.mGameLevelData.mLevelProgress.FindAll((GameSectionsData s) => { return s.eGameType == gameType; });

        foreach (GameSectionsData gameSectionsData in gameSections)
        {
            System.Collections.Generic.List<GameSectionData> allSections = gameSectionsData.gameSections;
            for (int i = 0; i < allSections.Count; i++)
            {
                GameSectionData sectionData = allSections[i];
                if (Hawk.GameConfig.GetSection(gameType, sectionData.Id) != null && sectionData.GetCompletedLevelCount() == Hawk.GameConfig.GetLevelsCount(gameType, sectionData.Id))
                {
                    ret.Add(i);
                }
            }
        }

        return ret;
    }
}
