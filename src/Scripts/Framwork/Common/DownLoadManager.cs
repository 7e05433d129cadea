/*
 * Queues URL downloads and runs at most maxNumberOfDownloads of them at once with WWW requests.
 * FixedUpdate moves tasks from TaskPool into DownLoadingPool, then checks the running ones. A
 * finished task calls its success callback. A failed one is queued again until its error count
 * reaches maxNumberOfError, and then reports the error. Tasks compare equal by URL, so each URL is
 * queued once and error counts follow the URL.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class DownLoadManager : BaseMonoSingleton<DownLoadManager>
{
    private bool UseLog = false;

    private List<DownLoadTask> TaskPool = new List<DownLoadTask>();

    private List<DownLoadTask> DownLoadingPool = new List<DownLoadTask>();

    private Dictionary<DownLoadTask, int> ErrorPool = new Dictionary<DownLoadTask, int>();

    private int maxNumberOfDownloads = 3;

    private int maxNumberOfError = 3;

    /// <summary>
    /// Optional setup; without it the limits stay at 3 downloads and 3 errors, with logging off.
    /// </summary>
    public void Initialize(int _maxNumberOfDownloads = 3, int _maxNumberOfError = 3, bool useLog = false)
    {
        UseLog = useLog;
        maxNumberOfDownloads = _maxNumberOfDownloads;
        maxNumberOfError = _maxNumberOfError;
    }

    /// <summary>
    /// 当前下载个数
    /// </summary>
    /// <returns></returns>
    int __getDownLoadingCount()
    {
        return DownLoadingPool.Count;
    }

    /// <summary>
    /// 获取下载对象
    /// </summary>
    /// <returns></returns>
    DownLoadTask __getTaskDownLoad()
    {
        // Takes tasks first in, first out from the head of TaskPool, or returns null when it is
        // empty.
        if (TaskPool.Count > 0)
        {
            DownLoadTask dlt = TaskPool[0];
            if (dlt == null && UseLog)
            {
                LogUtil.LogError(string.Format(
                   "在任务列表中获取下载任务失败:  TaskPool.Count={0}, dlt == null ={1}",
                   TaskPool.Count,
                   dlt == null));
            }
            TaskPool.Remove(dlt);
           
            return dlt;
        }
        return null;
    }

    /// <summary>
    /// 是否已经添加
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    bool __hasTask(string url)
    {
        // Checks both the waiting and the running list by URL, so a URL already queued or
        // downloading is rejected.
        if (TaskPool.Find(u => u.Url == url) != null)
        {
            if (UseLog)
            {
                this.LogError("已经在任务队列中:" + url, null);
            }
            return true;
        }
        if (DownLoadingPool.Find(u => u.Url == url) != null)
        {
            if (UseLog)
            {
                this.LogError("已经在下载队列中:" + url, null);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// 添加到下载队列
    /// </summary>
    /// <param name="dlt"></param>
    /// <returns></returns>
    bool __addToDownloading(DownLoadTask dlt)
    {
        if (UseLog)
        {
            HawkLog.Log(dlt + "开始下载:", this);
        }
        // Contains uses the URL-based Equals, so a second task for a URL that is already running
        // is refused.
        if (!DownLoadingPool.Contains(dlt))
        {
            DownLoadingPool.Add(dlt);
            return true;
        }
        else
        {
            if (UseLog)
            {
                HawkLog.LogError(dlt + "已经在下载列表中：", this);
            }
        }
        return false;
    }

    void FixedUpdate()
    {
        // Starts at most one new download per FixedUpdate, even when several slots are free.
        if (__getDownLoadingCount() < maxNumberOfDownloads)
        {
            var dlt = __getTaskDownLoad();
            if (dlt != null && __addToDownloading(dlt))
            {
                // StartCoroutine runs __getWww up to its first yield straight away, so the task
                // has its WWW before the loop below calls HasError, which counts a missing WWW as
                // an error.
                StartCoroutine(__getWww(dlt));
            }
        }

        //开始回收,处理任务。
        for (int i = 0; i < DownLoadingPool.Count; i++)
        {
            var downlowTask = DownLoadingPool[i];
            // A WWW with a non-empty error counts as failed; one that is done without an error
            // counts as a success.
            if (downlowTask.IsDone() || downlowTask.HasError())
            {
                if (downlowTask.HasError())
                {
                    //记录错误 重置错误
                    __recodError(downlowTask);
                }
                else
                {
                    //下载成功回调
                    downlowTask.CallSuccess();
                }
                DownLoadingPool.Remove(downlowTask);
            }
        }
    }

    IEnumerator __getWww(DownLoadTask dlt)
    {
        if (UseLog)
        {
            HawkLog.Log(dlt + "__getWww:", this);
        }

        WWW www = new WWW(dlt.Url);
        dlt.SetWWW(www);
        yield return www;
    }

    void __recodError(DownLoadTask dlt)
    {
        if (dlt.HasError())
        {
            int t = 1;
            // TryGetValue sets t to 0 on a first failure, and that 0 is stored. With the default
            // limit of 3: first failure t 0, stored count becomes 1; second t 1, count 1+2=3;
            // third t 3 reaches the limit and the error callback runs, so three attempts fail in
            // all.
            if (!ErrorPool.TryGetValue(dlt, out t))
            {
                ErrorPool.Add(dlt, t);
            }

            if (t >= maxNumberOfError)
            {
                dlt.CallError(dlt);
            }
            else
            {
                LogUtil.Log("尝试重新下载：" + dlt.Url);
                t++;
                ErrorPool[dlt] += t;
                // Queued again at the tail, behind the tasks already waiting.
                TaskPool.Add(dlt);
            }
        }
    }

    /// <summary>
    /// 添加下载任务
    /// </summary>
    /// <param name="url"></param>
    /// <param name="onSuccess"></param>
    /// <param name="onError"></param>
    /// <returns>返回 true表示添加成功 false表示添加失败，存在于任务列表中</returns>
    public bool AddDownLoad(string url, Action<string, WWW> onSuccess, Action<string, string> onError)
    {
        // Returns false, adding nothing, when the URL is already waiting or downloading.
        if (!__hasTask(url))
        {
            TaskPool.Add(new DownLoadTask(url, onSuccess, onError));
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 取消正在下载的任务
    /// </summary>
    /// <param name="urls"></param>
    public void CancelDownload(params string[] urls)
    {
        // Removes matching tasks from both lists; a running task removed here is no longer polled,
        // so neither of its callbacks fires.
        foreach (var url in urls)
        {
            TaskPool.RemoveAll(s => { return s.Url == url; });
            DownLoadingPool.RemoveAll(s => { return s.Url == url; });
        }
    }

    /// <summary>
    /// 取消所有的下载任务
    /// </summary>
    public void CancelAllDownload()
    {
        // Also clears the error counts, so a URL added later starts counting from zero.
        TaskPool.Clear();
        DownLoadingPool.Clear();
        ErrorPool.Clear();
    }

}
