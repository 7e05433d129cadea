/*
 * Holds one download's URL, its callbacks and its WWW request for DownLoadManager, which attaches
 * the WWW when the download starts and then polls it. Equality and hashing use only the URL, so
 * lists and dictionaries treat tasks for the same URL as one.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DownLoadTask
{
    public string Url;

    private Action<string, WWW> SuccessCallBack;

    private Action<string, string> ErrorCallBack;

    private WWW www;

    public DownLoadTask(string url, Action<string, WWW> onSuccess, Action<string, string> onError)
    {
        this.Url = url;
        this.SuccessCallBack = onSuccess;
        this.ErrorCallBack = onError;
    }


    /// <summary>
    /// 是否有错误 如果 下载对象为空 返回true
    /// </summary>
    /// <returns></returns>
    public bool HasError()
    {
        // A task with no WWW yet reports an error, so it should only be polled after SetWWW.
        return (www == null) || !string.IsNullOrEmpty(www.error);
    }


    /// <summary>
    /// 获取下载错误信息
    /// </summary>
    /// <returns></returns>
    public string GetError()
    {
        return (www != null) ? www.error : "未知错误";
    }

    /// <summary>
    /// 是否成功下载完毕
    /// </summary>
    /// <returns></returns>
    public bool IsDone()
    {
        // Throws rather than returning false when no WWW is attached.
        if (www == null)
        {
            throw new Exception("下载对象为空!!");
        }
        return www.isDone;
    }

    public void SetWWW(WWW _www)
    {
        this.www = _www;
    }

    /// <summary>
    /// Reports the URL and error text of the task passed in; DownLoadManager passes the task
    /// itself.
    /// </summary>
    public void CallError(DownLoadTask dlt)
    {
        try
        {
            if (ErrorCallBack != null)
                ErrorCallBack(dlt.Url, dlt.GetError());
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Passes the URL and the finished WWW so the callback can read the downloaded data; an
    /// exception thrown by the callback reaches the caller.
    /// </summary>
    public void CallSuccess()
    {
        try
        {
            if (SuccessCallBack != null)
                SuccessCallBack(this.Url, this.www);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public override bool Equals(object obj)
    {
        DownLoadTask item = obj as DownLoadTask;
        return item == null ? false : this.Url == item.Url;
    }

    public override int GetHashCode()
    {
        // Hashes only the URL, so tasks that Equals treats as one always share a hash code.
        return -1915121810 + EqualityComparer<string>.Default.GetHashCode(Url);
    }

    public override string ToString()
    {
        return string.Format("[TaskDownlow]url:{0}",this.Url);
    }

   
}
