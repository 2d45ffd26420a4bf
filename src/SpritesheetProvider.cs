/*
 * Loads animated spritesheets described by a JSON catalogue and caches them by id. The catalogue
 * is read from the content service on first access. GetSpritesheetData finds an id in it, loads
 * numbered frame files one at a time until a load returns null, and copies the frame metrics into
 * a cached SpritesheetData. Reset destroys every cached sprite, clears textures and the cache, and
 * drops the catalogue so the next access reads it again.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Programme.Provider;

[Serializable]
public class SpritesheetEntry
{
    public string spritesheetId { get; set; }
    public SpritesheetReference spritesheetReference { get; set; }
}

[Serializable]
public class SpritesheetReference
{
    public string hash;
    public string ext;
    public int frameWidth;
    public int frameHeight;
    public int emptyFrames;
    public int framesPerSecond;

    public string Filename => hash + ext;
}

[Serializable]
public class SpritesheetData
{
    public int frameWidth;
    public int frameHeight;
    public int emptyFrames;
    public int framesPerSecond;
    public string spritesheetId = "";
    public List<Sprite> spritesheets = new List<Sprite>();
}

public class SpritesheetProvider : ImageProvider, IProgrammeResettableProvider
{   
    protected Dictionary<string, SpritesheetData> spritesheetDataDict = new Dictionary<string, SpritesheetData>();
    protected List<SpritesheetEntry> spritesheetEntryCollection;
    public List<SpritesheetEntry> SpritesheetEntryCollection
    {
        get
        {
            if (this.spritesheetEntryCollection == null)
                this.LoadEntryCollection();
            return this.spritesheetEntryCollection;
        }
        protected set { this.spritesheetEntryCollection = value; }
    }


    protected string Path => "imagecollection/spritesheetscollection.json";

    public virtual void LoadEntryCollection()
    {
        this.spritesheetEntryCollection = this.contentService.LoadJson<List<SpritesheetEntry>>("content", this.Path);
    }

    public async UniTask<SpritesheetData> GetSpritesheetData(string spritesheetId)
    {
        // An id missing from the catalogue returns null before the cache is checked.
        var entry = this.SpritesheetEntryCollection.Find(i => i.spritesheetId == spritesheetId);
        if (entry == null)
            return null;
        if (this.spritesheetDataDict.ContainsKey(spritesheetId))
            return this.spritesheetDataDict[spritesheetId];

        SpritesheetData data = new SpritesheetData();
        int i = 0;
        // With hash "ab" and ext ".png" the files tried are "ab0.png", "ab1.png" and so on. The
        // first null sprite ends the list, so a sheet with no files is still cached with an empty
        // list.
        while (true)
        {
            string filename = entry.spritesheetReference.hash + i.ToString() + entry.spritesheetReference.ext;
            var sprite = await this.GetSprite(filename, "spritesheetProvider_texture_" + spritesheetId);
            if(sprite != null)
            {
                data.spritesheets.Add(sprite);
                ++i;
            }
            else
            {
                break;
            }
        }
        data.spritesheetId = entry.spritesheetId;
        data.frameWidth = entry.spritesheetReference.frameWidth;
        data.frameHeight = entry.spritesheetReference.frameHeight;
        data.emptyFrames = entry.spritesheetReference.emptyFrames;
        data.framesPerSecond = entry.spritesheetReference.framesPerSecond;
        // The data is cached only after every frame has loaded, keyed by the requested id.
        this.spritesheetDataDict[spritesheetId] = data;
        
        return data;
    }

    public UniTask Reset()
    {
        foreach (var spritesheetData in this.spritesheetDataDict.Values)
        {
            foreach (var sprite in spritesheetData.spritesheets)
            {
                UnityEngine.Object.DestroyImmediate(sprite, true);
            }
        }
        this.ClearUnmanagedTextures();
        this.spritesheetDataDict.Clear();
        // Going through the setter leaves the field null, so the getter reloads the JSON on the
        // next access.
        this.SpritesheetEntryCollection = null;
        return UniTask.CompletedTask;
    }
}
