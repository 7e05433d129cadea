/*
 * Plays fly-to-target animations for groups of coins and for single sprites on a panel built from
 * a prefab, then destroys that panel. A static entry point loads the FlyPanel or FlyLevelsPanel
 * prefab, attaches it to the UI camera or to a parent, and calls an instance method. showAnim
 * scatters the children of one of three level panels with jumps, then hands off to flyAnim, which
 * moves each child to the stored endPoint and reports First, Normal and Last arrivals through the
 * coin callback. The coin-collect loop started on the first arrival is held in audioSource, faded
 * out at the end, and stopped again on destroy. The single-sprite paths animate oneSprite instead.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class FlyPanelController : MonoBehaviour {

	/// <summary>
	/// Picks which of the three prefab child panels supplies the coins; getFlyLevelByNumber maps an
	/// amount to a level.
	/// </summary>
	public enum FlyLevel{
		Level_1,
		Level_2,
		Level_3
	}

	/// <summary>
	/// Tells the coin callback whether the arriving coin was the panel's first child, its last
	/// child, or one in between.
	/// </summary>
	public enum CoinType {First,Normal,Last}

	/// <summary>
	/// The animTime passed here is (child count − 1) × FLY_DELAY, the gap between the first and the
	/// last coin starting to fly.
	/// </summary>
	public delegate void FlyPanelCoinCallback(CoinType coinType,float animTime);
	public delegate void FlyPanelCallback();

    public GameObject panelLevel1;
    public GameObject panelLevel2;
    public GameObject panelLevel3;

    public GameObject goldEndPos;
    public GameObject goldTabPanel;
    public Text goldText;

    public Image oneSprite;

    [SerializeField]
    private GoldInfoUI goldInfoUI;

    /// <summary>
    /// Timings in seconds, shared by every instance, so changing them at runtime affects all later
    /// animations. JUMP_DURATION + STAY_DURATION is also where the fade-out move is inserted in
    /// showOneSpriteJumpAndFadeOut.
    /// </summary>
    public static float JUMP_DURATION = 0.5f;
    public static float STAY_DURATION = 2f;
    public static float FADEOUT_DURATION = 0.5f;
	/// <summary>
	/// Staggers the start of each coin's flight in flyAnim: with 10 coins, the last one starts 9 ×
	/// 0.02 = 0.18 s after the first.
	/// </summary>
	public static float FLY_DELAY = 0.02F;
	public static float FLY_DURATION = 0.6f;

    /// <summary>
    /// Loop handle returned by AudioManager.PlayLoop when the first coin arrives; it is null until
    /// then and is stopped in stopLoopAudio.
    /// </summary>
    private AudioSource audioSource;

    static int count = 0;

    /// <summary>
    /// Set by showAnim and read later by flyAnim, so flyAnim depends on showAnim having run first
    /// on this instance.
    /// </summary>
    Vector3 endPoint;

    void Start()
    {

    }

    // Update is called once per frame
    void Update () {

    }

    static TweenCallback ans, ant;
    
     /// <summary>
     /// Stops the collect loop if the panel is destroyed mid-animation, so the sound does not
     /// outlive the panel.
     /// </summary>
     void OnDestroy()
    {
        stopLoopAudio();
    }
    
    void stopLoopAudio()
    {
        if(audioSource != null){
            AudioManager.Stop(audioSource);
        }
    }



	/// <summary>
	/// Places the chosen level panel at startPoint and snaps every child to startPoint. It then
	/// jumps each child to its laid-out position shifted by secondPoint − startPoint, with starts
	/// 0.02 s apart. After all the jumps, a 0.1 s interval is appended, and flyAnim runs when the
	/// whole sequence completes.
	/// </summary>
	public void showAnim(Vector3 startPoint,Vector3 secondPoint,Vector3 endPoint,FlyLevel level,FlyPanelCoinCallback coinCallback = null){

        this.endPoint = endPoint;

		Sequence seq = DOTween.Sequence ();

		int index = 0;

		float insertTime = 0.02f;



        GameObject levelPanel = getLevelPanel(level);

        levelPanel.transform.position = startPoint;

        LogUtil.Log("world position" + startPoint.ToString());

        Vector3 offset = secondPoint - startPoint;

        foreach (RectTransform child in levelPanel.GetComponent<RectTransform>().transform)
        {


            // The layout position is read before the child is moved, so the jump lands where the
            // prefab placed it plus the offset. With a zero offset, as in showAnimWithGold, coins
            // return to their laid-out spots.
            Vector3 pos2 = (Vector3)child.position;
            
            child.gameObject.SetActive(true);
            
            // z is forced to 0 so the jump starts on the canvas plane.
            child.position = new Vector3(startPoint.x, startPoint.y, 0);

            // The third child (index 2) starts jumping at 0.04 s. Each jump rises 1 unit, bounces
            // twice and lasts JUMP_DURATION.
            seq.Insert(index * insertTime, child.DOJump(pos2 + offset, 1f, 2, JUMP_DURATION, false));



            index++;

                

		}
        
		// OnStart and OnComplete belong to the whole sequence. The drop sound therefore plays as
		// the jumps begin, and flyAnim starts only after every jump and the trailing interval have
		// finished.
		seq.AppendInterval (0.1F).OnStart(() => 
        {
            AudioManager.PlayOneShot(eAudioId.coin_drop);

        }).OnComplete (()=>{

                flyAnim(level,coinCallback);

           });
		
	}

    /// <summary>
    /// Shows the gold tab with the starting total, then flies coins from startPoint to goldEndPos.
    /// Passing startPoint as the second point as well makes the jump offset zero. Each coin arrival
    /// starts a count-up on goldText from oriGold to oriGold + number. The first arrival also
    /// starts the gold info reach animation, and then the caller's callback is called.
    /// </summary>
    public void showAnimWithGold(Vector3 startPoint,int oriGold,int number,FlyPanelCoinCallback coinCallback = null) {
        goldTabPanel.SetActive(true);

        // Concatenating with string.Empty turns the int into its text form.
        goldText.text = string.Empty + oriGold;

        showAnim(startPoint,startPoint,goldEndPos.transform.position,getFlyLevelByNumber(number),(coinType, animTime) =>
        {
            Tween t1 = goldText.DoIntValueTween(oriGold, oriGold + number);
            if (coinType == CoinType.First)
            {
                goldInfoUI.showCoinReachAnim(animTime);
            }
            if (coinCallback != null)
            {
                coinCallback(coinType,animTime);
            }
        });
    }


    /// <summary>
    /// Jumps oneSprite in place at point (start and target are the same), holds for 0.2 s, then
    /// calls lastFlyReach and destroys this panel. The sprite is shown and firstFlyReach is called
    /// when the sequence starts, not when the jump lands.
    /// </summary>
    public void showOneSprite(Sprite sprite, Vector3 point, FlyPanelCallback firstFlyReach = null,FlyPanelCallback lastFlyReach = null) {

        Sequence seq = DOTween.Sequence();

        oneSprite.transform.position = point;

        seq.Append(oneSprite.transform.DOJump(point, 1f, 2, JUMP_DURATION, false)).AppendInterval(0.2F).OnStart(() => 
        {

            oneSprite.enabled = true;
            oneSprite.sprite = sprite;
            oneSprite.SetNativeSize();

            if (firstFlyReach != null) {
                firstFlyReach();
            }
        }).OnComplete(()=>{

            if (lastFlyReach != null) {
                lastFlyReach();
            }
            Destroy(this.gameObject);
        });


    }


    /// <summary>
    /// Starts like showOneSprite but with a single bounce. It then holds for STAY_DURATION, and
    /// finally fades the sprite out while moving it vertically to endPoint.y. With the default
    /// timings, the fade and the move both run from 2.5 s to 3.0 s.
    /// </summary>
    public void showOneSpriteJumpAndFadeOut(Sprite sprite, Vector3 point,Vector3 endPoint, FlyPanelCallback onStart = null, FlyPanelCallback onFinish = null) {
        
        Sequence seq = DOTween.Sequence();

        oneSprite.transform.position = point;
        
        seq.Append(oneSprite.transform.DOJump(point, 1f, 1, JUMP_DURATION, false))
            .AppendInterval(STAY_DURATION)
            .Append(oneSprite.DOFade(0F, FADEOUT_DURATION))
            .Insert(JUMP_DURATION + STAY_DURATION, oneSprite.transform.DOMoveY(endPoint.y, FADEOUT_DURATION)).OnStart(() =>
        {

            oneSprite.enabled = true;
            oneSprite.sprite = sprite;
            oneSprite.SetNativeSize();

            if (onStart != null) {
                onStart();
            }
        }).OnComplete(()=>{

            if (onFinish != null) {
                onFinish();
            }
            Destroy(this.gameObject);
        });


    }


    /// <summary>
    /// Moves every child of the level panel to endPoint, with z forced to 0 and starts FLY_DELAY
    /// apart. The first child's arrival hides it, reports First and starts the collect loop; the
    /// last child reports Last, and the others report Normal. Callback errors are caught and logged
    /// inside each tween. After all the moves, the loop's volume fades from 1 to 0 over 0.2 s, the
    /// loop is stopped, and the panel destroys itself.
    /// </summary>
    private void flyAnim(FlyLevel level,FlyPanelCoinCallback coinCallback = null){

        Vector3 endPointTemp = new Vector3 (endPoint.x, endPoint.y, 0);

		Sequence seq = DOTween.Sequence ();

        GameObject levelPanel = getLevelPanel(level);


        int index = 0;

        int childCount = levelPanel.transform.childCount;

        float animTime = (childCount - 1) * FLY_DELAY;

        foreach (Transform child in levelPanel.transform) {

            Tweener tweener = null;
            // A panel with a single child takes only this branch, so its callback sees First and
            // never Last.
            if (index == 0)
            {

                tweener = child.DOMove(endPointTemp, FLY_DURATION).OnComplete(()=>{

                    try
                    {

                        child.gameObject.SetActive(false);
                        if (coinCallback != null) {
                            coinCallback(CoinType.First,animTime);
                        }
                        audioSource = AudioManager.PlayLoop(eAudioId.coin_collect);
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError("FlyPanelAnim: " + ex ?? "error");
                    }
                    
                });

            }
            else if (index == childCount - 1)
            {

                tweener = child.DOMove(endPointTemp, FLY_DURATION).OnComplete(()=>{

                    try
                    {

                        child.gameObject.SetActive(false);
                        if (coinCallback != null) {
                            coinCallback(CoinType.Last,animTime);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError("FlyPanelAnim: " + ex ?? "error");
                    }
                    
				});

			}
			else
			{

                tweener = child.DOMove(endPointTemp, FLY_DURATION).OnComplete(()=>{
                    try
                    {

                        child.gameObject.SetActive(false);
                        if (coinCallback != null) {
                            coinCallback(CoinType.Normal,animTime);
                        }


                    }
                    catch (Exception ex)
                    {
                        LogUtil.LogError("FlyPanelAnim: " + ex ?? "error");
                    }
                });
            }

            tweener.SetEase(Ease.OutFlash);

            seq.Insert (index * FLY_DELAY, tweener);



            index++;
        }

		
		// Append places the fade after the last flight ends: with 10 coins, that is 9 × 0.02 + 0.6
		// = 0.78 s.
		seq.Append (DOTween.To(x => audioSource.volume=x, 1f, 0f, 0.2F).OnComplete(()=>{

            try
            {
                stopLoopAudio();
            }
            catch (Exception ex)
            {
                LogUtil.LogError("FlyPanelAnim: " + ex ?? "error");
            }
            
        })).OnStart (()=>{

		}).OnComplete (()=>{

			// Destroying the panel also runs OnDestroy, which stops the loop again if it is still
			// playing.
			Destroy (this.gameObject);

		});
	}


    /// <summary>
    /// Loads the FlyPanel prefab from Resources, points its Canvas at the UI camera, and runs
    /// showAnim with a level chosen from number. The new panel destroys itself when the animation
    /// ends.
    /// </summary>
    public static void showFlyAnim(Vector3 startPoint,Vector3 secondPoint,Vector3 endPoint,int number,FlyPanelCoinCallback coinCallback = null){
        GameObject flyPanelPrefab = (GameObject)Resources.Load("Prefabs/FlyPanel");

        GameObject flyPanel = Instantiate(flyPanelPrefab) as GameObject;

        flyPanel.GetComponent<Canvas>().worldCamera = Hawk.Singleton<Hawk.UIManager>.Instance.GetUICamera();

        flyPanel.transform.position = Vector3.zero;

        flyPanel.GetComponent<FlyPanelController>().showAnim(startPoint, secondPoint, endPoint, getFlyLevelByNumber(number), coinCallback);

    }


    /// <summary>
    /// Instead of setting a camera, this variant parents a FlyLevelsPanel instance under
    /// parentPanel, then resets its position to zero and its scale to one.
    /// </summary>
    public static void showFlyAnimInTargetPanel(Transform parentPanel,Vector3 startPoint, Vector3 secondPoint, Vector3 endPoint, int number,FlyPanelCoinCallback coinCallback = null)
    {
        GameObject flyLevelPanelPrefab = (GameObject)Resources.Load("Prefabs/FlyLevelsPanel");

        GameObject flyLevelPanel = Instantiate(flyLevelPanelPrefab) as GameObject;

        flyLevelPanel.transform.parent = parentPanel;

        flyLevelPanel.transform.position = Vector3.zero;

        flyLevelPanel.transform.localScale = Vector3.one;

        flyLevelPanel.GetComponent<FlyPanelController>().showAnim(startPoint, secondPoint, endPoint, getFlyLevelByNumber(number), coinCallback);

    }

    public static void showOneSpriteJumpAndFadeOutAnim(Sprite sprite, Vector3 point,Vector3 endPoint,FlyPanelCallback onStart = null,FlyPanelCallback onFinish = null)
    {

        GameObject flyPanelPrefab = (GameObject)Resources.Load("Prefabs/FlyPanel");

        GameObject flyPanel = Instantiate(flyPanelPrefab) as GameObject;

        flyPanel.GetComponent<Canvas>().worldCamera = Hawk.Singleton<Hawk.UIManager>.Instance.GetUICamera();
        flyPanel.transform.position = Vector3.zero;

        flyPanel.GetComponent<FlyPanelController>().showOneSpriteJumpAndFadeOut(sprite,point,endPoint,onStart,onFinish);

    }

    public static void showFlyAnimWithGold(Vector3 startPoint,int oriGold,int number,FlyPanelCoinCallback coinCallback = null)
    {
        GameObject flyPanelPrefab = (GameObject)Resources.Load("Prefabs/FlyPanel");
        GameObject flyPanel = Instantiate(flyPanelPrefab) as GameObject;
        flyPanel.GetComponent<Canvas>().worldCamera = Hawk.Singleton<Hawk.UIManager>.Instance.GetUICamera();
        flyPanel.transform.position = Vector3.zero;
        flyPanel.GetComponent<FlyPanelController>().showAnimWithGold(startPoint,oriGold,number,coinCallback);
    }

	/// <summary>
	/// Level_3 is the fallback for any value that is neither Level_1 nor Level_2.
	/// </summary>
	public GameObject getLevelPanel(FlyLevel level){
        GameObject panelLevel = null;
        if(level == FlyLevel.Level_1){
            panelLevel = panelLevel1;
        }else if(level == FlyLevel.Level_2){
            panelLevel = panelLevel2;
        }else{
            panelLevel = panelLevel3;
        }

        return panelLevel;
	}

	/// <summary>
	/// Counts the direct children of the level panel, which equals the number of coins flown for
	/// that level.
	/// </summary>
	private int getFlyObjectCount(FlyLevel level){
		
		GameObject gameObject = getLevelPanel (level);

		int count = 0;
		foreach (Transform child in gameObject.transform) {
			count++;
		}

		return count;
	}


	private int get(FlyLevel level){
		
		GameObject gameObject = getLevelPanel (level);

		int count = 0;
		foreach (Transform child in gameObject.transform) {
			count++;
		}

		return count;
	}

	/// <summary>
	/// Amounts up to and including 100, zero and negatives included, give Level_1; 101 to 1000 give
	/// Level_2; anything above 1000 gives Level_3. For example, 500 yields Level_2.
	/// </summary>
	public static FlyLevel getFlyLevelByNumber(int number){

		if (number <= 100) {
			return FlyLevel.Level_1;
		} else if(number > 100 && number <= 1000){
			return FlyLevel.Level_2;
		}else{
			return FlyLevel.Level_3;
		}
	}
}
