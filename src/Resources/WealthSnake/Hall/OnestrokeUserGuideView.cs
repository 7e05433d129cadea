/*
 * Shows a paged guide popup for one-stroke levels. It opens at the first page whose feature the
 * level has and whose seen-flag is not yet set in HPrefs. showGuide pushes the context only when
 * getGuideIndex finds such a page. OnEnter stores the context, subscribes to page changes and
 * jumps to that page. Each page change recolours the dots, sets that page's seen-flag if the level
 * has the feature, and plays only that page's animator. Close moves to the next unseen page and
 * pops the view only when none remain.
 */
using UnityEngine;
using UnityEngine.UI;
using Hawk;
using Spine.Unity;
using System.Linq;
using SpineInsideParticle;
using DG.Tweening;

public class OnestrokeUserGuideView : AnimateView {
    /// <summary>
    /// HPrefs bool keys, one per feature; each is set when its page becomes current and the level
    /// has that feature.
    /// </summary>
    public static string KEY_GUIDE_SHOWN_MORETHANONELINE = "KEY_GUIDE_SHOWN_MORETHANONELINE",
                        KEY_GUIDE_SHOWN_WORMHOLE = "KEY_GUIDE_SHOWN_WORMHOLE",
                        KEY_GUIDE_SHOWN_DIRECTION = "KEY_GUIDE_SHOWN_DIRECTION",
                        KEY_GUIDE_SHOWN_TRIGGERHOLE = "KEY_GUIDE_SHOWN_TRIGGERHOLE";
    /// <summary>
    /// Hex colours for the current dot and the other dots, parsed by parseColorStr.
    /// </summary>
    public static string COLOR_SELECTED = "#F5315BFF", COLOR_UNSELECTED = "#C2C8D6FF";

    public Image[] pageIndexIndicators;

    public PageView pageView;

    OnestrokeUserGuideContext onestrokeUserGuideContext;

    public Animator[] guideAnims;

    public override void OnEnter(BaseContext context) {
        onestrokeUserGuideContext = (OnestrokeUserGuideContext)context;
        base.OnEnter(context);
        pageView.OnPageChanged += OnPageChanged;
        InitUi();
    }

    public override void OnExit(BaseContext context) {
        base.OnExit(context);
        Destroy(gameObject);
    }

    void InitUi() {

        int index = getGuideIndex(onestrokeUserGuideContext.hasMoreThanOneLine, onestrokeUserGuideContext.hasWormHole, onestrokeUserGuideContext.hasDirectionLine, onestrokeUserGuideContext.hasTriggerHole);
        // The event tag is 1-based: index 2 logs "OneStroke_3", and index -1 logs "OneStroke_0".
        PbAnalytics.LogAppEvent(enFirebase.guidePopUp, "from", "OneStroke_" + (index + 1));
        if (index >= 0) {
            pageView.pageTo(index);
            setPageIndicator(index);
        } else {
            setPageIndicator(0);
        }

    }

    protected override void OnEnterAnimateEnd(BaseContext context) {
        LogUtil.LogError("OnEnterAnimateEnd");
    }

    public void OnPageChanged(int pageIndex) {
        LogUtil.LogError("OnPageChanged : " + pageIndex);
        setPageIndicator(pageIndex);
    }

    void setPageIndicator(int pageIndex) {

        // An out-of-range index leaves the dots unchanged but still falls through to the flag and
        // animation steps below.
        if (pageIndex >= 0 && pageIndex < pageIndexIndicators.Length) {
            for (int i = 0; i < pageIndexIndicators.Length; i++) {
                pageIndexIndicators[i].color = parseColorStr(COLOR_UNSELECTED);
            }

            pageIndexIndicators[pageIndex].color = parseColorStr(COLOR_SELECTED);
        }

        // Page order is fixed as 0 multiple lines, 1 direction, 2 trigger hole, 3 wormhole,
        // matching the order in getGuideIndex.
        if (pageIndex == 0 && onestrokeUserGuideContext.hasMoreThanOneLine){
            HPrefs.SetValue(KEY_GUIDE_SHOWN_MORETHANONELINE, true);
        }
        if (pageIndex == 1 && onestrokeUserGuideContext.hasDirectionLine) {
            HPrefs.SetValue(KEY_GUIDE_SHOWN_DIRECTION, true);
        }
        if (pageIndex == 2 && onestrokeUserGuideContext.hasTriggerHole) {
            HPrefs.SetValue(KEY_GUIDE_SHOWN_TRIGGERHOLE, true);
        }
        if (pageIndex == 3 && onestrokeUserGuideContext.hasWormHole) {
            HPrefs.SetValue(KEY_GUIDE_SHOWN_WORMHOLE, true);
        }


         startGuideAnimFor(pageIndex);

    }

    void startGuideAnimFor(int pageIndex) {
        if (pageIndex >= 0 && pageIndex < guideAnims.Length) {

            for (int i = 0; i < guideAnims.Length; i++) {
                guideAnims[i].SetBool("play", false);
            }

            guideAnims[pageIndex].SetBool("play", true);
        }
    }

    public void onCloseClicked() {

        // The current page's flag was already set by setPageIndicator, so this returns the next
        // unseen page, or -1 to close.
        int index = getGuideIndex(onestrokeUserGuideContext.hasMoreThanOneLine, onestrokeUserGuideContext.hasWormHole, onestrokeUserGuideContext.hasDirectionLine, onestrokeUserGuideContext.hasTriggerHole);
        LogUtil.LogError("index " + index);
        if (index >= 0) {
            pageView.smoothPageTo(index);
        } else {
            UIPopSelf(UIType.OnestrokeUserGuideView);
        }

    }

    /// <summary>
    /// Parses an HTML-style "#RRGGBBAA" string such as COLOR_SELECTED into a Color.
    /// </summary>
    public static Color parseColorStr(string hexColor) {

        Color color = new Color();
        ColorUtility.TryParseHtmlString(hexColor, out color);
        return color;
    }

    /// <summary>
    /// Returns the first page, in the fixed order 0 to 3, whose feature is present and unseen. The
    /// parameter order differs from the page order. For example, with wormhole and direction
    /// present and direction already seen, it returns 3.
    /// </summary>
    static int getGuideIndex(bool hasMoreThanOneLine, bool hasWormHole, bool hasDirectionLine, bool hasTriggerHole) {
        LogUtil.LogError("hasMoreThanOneLine: " + hasMoreThanOneLine + " hasWormHole: " + hasWormHole + " hasDirectionLine: " + hasDirectionLine + " hasTriggerHole: " + hasTriggerHole);
        bool hasGuideShownForLineType = HPrefs.GetValue<bool>(KEY_GUIDE_SHOWN_MORETHANONELINE);
        bool hasGuideShownForWorm = HPrefs.GetValue<bool>(KEY_GUIDE_SHOWN_WORMHOLE);
        bool hasGuideShownForDirection = HPrefs.GetValue<bool>(KEY_GUIDE_SHOWN_DIRECTION);
        bool hasGuideShownForTriggerHole = HPrefs.GetValue<bool>(KEY_GUIDE_SHOWN_TRIGGERHOLE);

        if (hasMoreThanOneLine && !hasGuideShownForLineType) {
            return 0;
        } else if (hasDirectionLine && !hasGuideShownForDirection) {
            return 1;
        }
        else if (hasTriggerHole && !hasGuideShownForTriggerHole) {
            return 2;
        } else if (hasWormHole && !hasGuideShownForWorm) {
            return 3;
        } else {
            return -1;
        }
    }
    /// <summary>
    /// Pushes the guide only when at least one page is still unseen for this level's features.
    /// </summary>
    public static void showGuide(bool hasMoreThanOneLine, bool hasWormHole, bool hasDirectionLine, bool hasTriggerHole) {
        if (getGuideIndex(hasMoreThanOneLine, hasWormHole, hasDirectionLine, hasTriggerHole) >= 0) {
            ContextManager.Instance.Push(new OnestrokeUserGuideContext(hasMoreThanOneLine, hasWormHole, hasDirectionLine, hasTriggerHole));

        }
    }
}
