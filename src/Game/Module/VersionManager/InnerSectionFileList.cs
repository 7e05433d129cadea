/*
 * Tracks which section files ship inside the build, using a "|"-separated name list stored as the
 * Resources text asset "sections". Initialize loads that list once into a set, ExitsFile checks
 * whether a url's file name is in it, and Save rewrites the list under the project's
 * Assets/Resources folder from the sections of a games response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class InnerSectionFileList
{
    private static readonly string FILE_NAME = "sections";
    private static readonly string RES_FULL_NAME = FILE_NAME + ".bytes";
    public static readonly string EDITRO_RES_FULL_NAME = Path.Combine(Path.Combine(Application.dataPath, "Resources"), RES_FULL_NAME);
    
    private bool isInitialized = false;
    private HashSet<string> resSectionList = new HashSet<string>();
    
    /// <summary>
    /// Idempotent and returns this for chaining. If the asset is missing, the set stays empty, and
    /// the instance is still marked initialized, so later calls will not retry the load.
    /// </summary>
    public InnerSectionFileList Initialize()
    {
        if (this.isInitialized)
        {
            return this;
        }
        TextAsset asset = Resources.Load<TextAsset>(FILE_NAME);
        if (asset)
        {
            // Save writes a trailing "|", so RemoveEmptyEntries drops the empty last piece. For
            // example, "n1|n2|" yields n1 and n2, and the set also collapses duplicate names.
            string[] names = asset.text.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var name in names)
            {
                this.resSectionList.Add(name);
            }
        }

        this.isInitialized = true;
        return this;
    }

    public HashSet<string> GetResSection()
    {
        return resSectionList;
    }

    public bool ExitsFile(string url)
    {
        return this.resSectionList.Contains(PathHelper.GetFileNameFromUrl(url));
    }

    /// <summary>
    /// Writes nothing when games or its list is null or empty, so the existing file is kept.
    /// Otherwise, for sections with urls whose names are n1 and n2, the file text becomes "n1|n2|".
    /// </summary>
    public void Save(Hawk.ResponseGames games)
    {
        if (games != null && games.games != null && games.games.Count > 0)
        {
            var sb = new StringBuilder();
            foreach (var g in games.games)
            {
                foreach (var section in g.Sections)
                {
                    var name = PathHelper.GetFileNameFromUrl(section.Url);
                    sb.Append(name + "|");
                }
            }
            File.WriteAllText(EDITRO_RES_FULL_NAME, sb.ToString());
        }
    }

}
