/*
 * Keeps an ordered list of dialogs and shows at most one per DisplayDialog call: the first whose
 * NeedShow returns true, so list order acts as priority. IsNeedShow runs the same scan without
 * showing anything. Initialize must run before Add, because the list is only created there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Dialog逻辑
/// 需要附加到HawkMain对象上
/// 各个Dialog按照优先级实现IDiaplayDialog在DialogLogic中注册
/// </summary>
public class DialogLogic : BaseMonoSingleton<DialogLogic>
{
    /// <summary>
    /// Null until Initialize runs. Index order is priority order, so index 0 is checked first.
    /// </summary>
    private List<IDiaplayDialog> mDialogs;
    /// <summary>
    /// 初始化顺序即为优先级
    /// </summary>
    /// <param name="dialogs"></param>
    public void Initialize(params IDiaplayDialog[] dialogs)
    {
        // Calling Initialize again replaces the whole list, dropping any dialogs added earlier
        // through Add.
        mDialogs = new List<IDiaplayDialog>();
        foreach (var dialog in dialogs)
        {
            mDialogs.Add(dialog);
        }
    }

    public void Add(IDiaplayDialog priorityDialog)
    {
        mDialogs.Add(priorityDialog);
    }

    public void DisplayDialog()
    {
        if (mDialogs == null || mDialogs.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < mDialogs.Count; i++)
        {

            var dialog = mDialogs[i];
            if (dialog.NeedShow())
            {
                dialog.Show();
                // The loop stops at the first match whatever Show returns, so lower-priority
                // dialogs wait for a later call.
                break;
            }
        }
    }

    public bool IsNeedShow()
    {
        if (mDialogs == null || mDialogs.Count <= 0)
        {
            return false;
        }
        for (int i = 0; i < mDialogs.Count; i++)
        {
            var dialog = mDialogs[i];
            if (dialog.NeedShow())
            {
                return true;
            }
        }
        return false;
    }
}
