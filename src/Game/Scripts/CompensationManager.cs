/*
 * Fetches pending compensation rewards for this device and shows them one dialog at a time.
 * onCompensation sends the request. onSuccess drops ids already claimed, which are kept in
 * PlayerPrefs, and queues the rest in compensations. showCompensation then takes the head entry
 * and pushes a coin or no-ads dialog. Each dialog calls onCompensationClaimed, which saves the id
 * and then shows the next entry, or pops the shop view once the queue is empty.
 */
using UnityEngine;
using System.Text;
using System;
using System.Collections.Generic;
using Hawk;

public class CompensationManager : MonoBehaviour
{

    /// <summary>
    /// Starts the fetch only when NetManager reports the network reachable; otherwise nothing
    /// happens and no loading view appears.
    /// </summary>
    public void onCompensation()
    {
        if (NetManager.netWorkReachable)
        {
            NetManager.Get(getCompensationUrl(), onSuccess, onError);
            ShopLoadingView.Show();
        }
    }

    /// <summary>
    /// Hides the loading view, then decodes the bytes as UTF-8 JSON. Any exception in parsing or in
    /// the steps after it is caught and dropped, so a bad response just ends the flow.
    /// </summary>
    private void onSuccess(string url, byte[] result)
    {
        ShopLoadingView.Hide();

        try
        {
            string json = System.Text.Encoding.UTF8.GetString(result);
            ServerResponse resp = JsonUtility.FromJson<ServerResponse>(json);
            if (resp.code == 200 && resp.data != null && resp.data.Count > 0)
            {
                // Reports receipt to the feedback endpoint with no callbacks, so its result is
                // ignored.
                NetManager.Get(getFeedbackUrl(), null, null);

                // Rebuilds the queue from scratch, keeping only entries whose id, as a string, is
                // not in the saved list; e.g. saved "3|7" with ids 3, 7 and 9 leaves only 9.
                compensations = new List<Compensation>();
                List<string> compensated = getCompensated();
                for (int i = 0; i < resp.data.Count; i++)
                {
                    if (!compensated.Contains(resp.data[i].id + ""))
                    {
                        compensations.Add(resp.data[i]);
                    }
                }
                showCompensation();
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Removes the head entry and pushes the dialog matching its type. An entry whose type is
    /// neither "coins" nor "noads" is dropped with no dialog, so no claim callback follows it.
    /// </summary>
    public void showCompensation()
    {
        if (compensations != null && compensations.Count > 0)
        {
            Compensation item = compensations[0];
            compensations.RemoveAt(0);
            if (item.type == "coins")
            {
                ContextManager.Instance.Push(new CompensationCoinContext(item, onCompensationClaimed));
            }
            else if (item.type == "noads")
            {
                ContextManager.Instance.Push(new CompensationNoAdsContext(item, onCompensationClaimed));
            }
        }
    }

    void onError(string url, string errorMsg)
    {
        ShopLoadingView.Hide();
    }

    /// <summary>
    /// Called by a dialog when an entry is claimed: saves its id first, then pops the ShopView if
    /// the queue is empty, or shows the next entry.
    /// </summary>
    private void onCompensationClaimed(Compensation item)
    {
        addCompensated(item.id + "");
        if (compensations != null && compensations.Count == 0)
        {
            ContextManager.Instance.Pop(UIType.ShopView, true);
        }
        else
        {
            showCompensation();
        }
    }

    /// <summary>
    /// Picks the test or live host by ClientVersion.IsTestClient and passes the device's unique
    /// identifier as the did query value.
    /// </summary>
    string getCompensationUrl()
    {
        if (ClientVersion.IsTestClient)
        {
            return "http://test.compensation-host.example/api/puzzlebox/compensation?did=" + SystemInfo.deviceUniqueIdentifier;
        }
        return "http://www.compensation-host.example/api/puzzlebox/compensation?did=" + SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Same host choice and did value as the compensation URL, for the feedback path.
    /// </summary>
    string getFeedbackUrl()
    {
        if (ClientVersion.IsTestClient)
        {
            return "http://test.compensation-host.example/api/puzzlebox/compensfeed?did=" + SystemInfo.deviceUniqueIdentifier;
        }
        return "http://www.compensation-host.example/api/puzzlebox/compensfeed?did=" + SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Reads the claimed ids saved under the "compensation" key as a '|'-separated string; an empty
    /// value yields an empty list rather than a list holding one empty id.
    /// </summary>
    List<string> getCompensated()
    {
        List<string> compensated = new List<string>();
        string str = PlayerPrefs.GetString("compensation", string.Empty);
        if (str == string.Empty)
        {
            return compensated;
        }

        string[] ids = str.Split('|');
        for (int i = 0; i < ids.Length; i++)
        {
            compensated.Add(ids[i]);
        }
        return compensated;
    }

    /// <summary>
    /// Appends one id and writes the whole list back '|'-joined, e.g. "3|7" plus 9 becomes "3|7|9";
    /// duplicates are not filtered.
    /// </summary>
    void addCompensated(string id)
    {
        List<string> compensated = getCompensated();
        compensated.Add(id);
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < compensated.Count; i++)
        {
            if (i != 0)
            {
                sb.Append("|");
            }
            sb.Append(compensated[i]);
        }
        PlayerPrefs.SetString("compensation", sb.ToString());
    }

    /// <summary>
    /// JsonUtility shape of the compensation response; only a code of 200 with a non-empty data
    /// list is acted on.
    /// </summary>
    [Serializable]
    public class ServerResponse
    {
        public int code;
        public List<Compensation> data;
    }

    [Serializable]
    public class Compensation
    {
        public int id;
        public string type;
        public int num;
    }

    /// <summary>
    /// Entries still waiting to be shown; null until the first successful response.
    /// </summary>
    private List<Compensation> compensations;
}
