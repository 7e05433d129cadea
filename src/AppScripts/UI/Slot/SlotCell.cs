/*
 * Displays one slot-reel entry and forwards its clicks. UpdateContent fills the label and icon
 * from the reward string. UpdatePosition poses the cell by sampling the "scroll" animation at the
 * given position. A click goes to the context's OnPressedCell callback, once SetContext has
 * supplied the context.
 */
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.UI;
using Hawk;
using FancyScrollView;
using Protocol;
public class SlotCell : FancyScrollViewCell<SlotScrollData, SlotScrollContext>
{
    static readonly int scrollTriggerHash = Animator.StringToHash("scroll");
    [SerializeField] Text txtName;
    [SerializeField] StatuImage imgRewardIco;
    [SerializeField] Button button;
    [SerializeField] Animator animator;

    SlotScrollContext context;
    float currentPosition = 0;

    void Start()
    {
        button.onClick.AddListener(OnPressedCell);
        UpdatePosition(0f);

    }
    public override void SetContext(SlotScrollContext _context)
    {
        context = _context;
    }

    public override void UpdateContent(SlotScrollData itemData)
    {
        txtName.text = itemData.RewardStr;
        imgRewardIco.SetSprite(CoreExtension.GetRewardIco(itemData.RewardStr, false));
    }

    // 位置更新时调用
    public override void UpdatePosition(float position)
    {
       currentPosition = position;

       animator.Play(scrollTriggerHash, -1, position);

       // Speed zero freezes the animator on the frame just sampled, so the pose changes only when
       // UpdatePosition is called again.
       animator.speed = 0;

    }

    void OnPressedCell()
    {
        if (context != null) context.OnPressedCell(this);
    }
}
