/*
 * Keeps short per-mode histories of game records as JSON files, using DataSaveHelper for storage
 * and LitJson for mapping. Classic and PvP each use one file, while challenge and adventure
 * records get one file per level index. Each Save reads the stored list, keeps at most one earlier
 * record chosen by ranking, appends the new one and rewrites the file. A file written only through
 * these methods therefore holds at most MAX_SIZE records. Load returns the parsed list or null,
 * and Top sorts that list and returns its first entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using RenveVel;

public class GameRecordManager : Singleton<GameRecordManager>
{


    private const String JSON_SUFFIX = ".json";

    private const String FOLDER_CLASSIC = "classic";
    private const String FOLDER_PVP = "pvp";
    private const String FOLDER_CHALLENGE = "challenge";
    private const String FOLDER_ADVENTURE = "adventure";

    /// <summary>
    /// Challenge and adventure file names end with an underscore because the level index is
    /// appended, so level 3 gives challenge_record_3.
    /// </summary>
    private const String FILE_CLASSIC = "classic_record";
    private const String FILE_PVP = "pvp_record";
    private const String FILE_CHALLENGE = "challenge_record_";
    private const String FILE_ADVENTURE = "adventure_record_";

    /// <summary>
    /// Capacity of each history file. Save keeps at most one older record and adds the new one,
    /// which stays within this count.
    /// </summary>
    public const int MAX_SIZE = 2;

    public void SaveClassicGameRecord(ClassicGameRecord gameRecord)
    {
        // A null record is ignored and the file is left unchanged.
        if (gameRecord == null)
        {
            return;
        }
        String fileStr = DataSaveHelper.ReadDataFromFile(FOLDER_CLASSIC, FILE_CLASSIC);

        List<ClassicGameRecord> data = new List<ClassicGameRecord>(MAX_SIZE);
        if (!String.IsNullOrEmpty(fileStr))
        {
            List<ClassicGameRecord> dataArray = JsonMapper.ToObject<List<ClassicGameRecord>>(fileStr);
            // With two or more stored records, the list is sorted by PlayScore, highest first, and
            // one record is kept. With two records the start index is Math.Max(0, 2 - 3) = 0, so
            // the higher score survives.
            if (dataArray.Count >= MAX_SIZE)
            {
                dataArray.Sort(delegate (ClassicGameRecord a, ClassicGameRecord b) { return b.PlayScore - a.PlayScore; });
                data.AddRange(dataArray.GetRange(Math.Max(0, dataArray.Count - MAX_SIZE - 1), Math.Max(0, 1)));
            }
            else
            {
                data.AddRange(dataArray);
            }
        }
        // The new record is always appended last, after any kept record.
        data.Add(gameRecord);
        String json = JsonMapper.ToJson(data);
        DataSaveHelper.WriteDataToFile(FOLDER_CLASSIC, FILE_CLASSIC, json);
    }
    /// <summary>
    /// Returns null rather than an empty list when the read yields nothing, so callers must check
    /// for null.
    /// </summary>
    public List<ClassicGameRecord> LoadClassicGameRecord()
    {
        String str = DataSaveHelper.ReadDataFromFile(FOLDER_CLASSIC, FILE_CLASSIC);
        if (!String.IsNullOrEmpty(str))
        {
            return JsonMapper.ToObject<List<ClassicGameRecord>>(str);
        }
        return null;
    }

    public ClassicGameRecord TopClassicGameRecord()
    {
        // Sorting works on the list just parsed from the file, and nothing is written back.
        List<ClassicGameRecord> datas = LoadClassicGameRecord();
        if (datas != null && datas.Count > 0)
        {
            datas.Sort(delegate (ClassicGameRecord a, ClassicGameRecord b) { return b.PlayScore - a.PlayScore; });
            // After the descending sort, index 0 holds the highest PlayScore. Equal scores have no
            // defined order because List.Sort is unstable.
            return datas[0];
        }
        return null;
    }
    /// <summary>
    /// Same read, trim and append flow as the classic save, using the PvP file and also ranked by
    /// PlayScore.
    /// </summary>
    public void SavePvPGameRecord(PvPGameRecord gameRecord)
    {
        if (gameRecord == null)
        {
            return;
        }
        String fileStr = DataSaveHelper.ReadDataFromFile(FOLDER_PVP, FILE_PVP);

        List<PvPGameRecord> data = new List<PvPGameRecord>(MAX_SIZE);
        if (!String.IsNullOrEmpty(fileStr))
        {
            List<PvPGameRecord> dataArray = JsonMapper.ToObject<List<PvPGameRecord>>(fileStr);
            if (dataArray.Count >= MAX_SIZE)
            {
                dataArray.Sort(delegate (PvPGameRecord a, PvPGameRecord b) { return b.PlayScore - a.PlayScore; });
                data.AddRange(dataArray.GetRange(Math.Max(0, dataArray.Count - MAX_SIZE - 1), Math.Max(0, 1)));
            }
            else
            {
                data.AddRange(dataArray);
            }
        }
        data.Add(gameRecord);
        String json = JsonMapper.ToJson(data);
        DataSaveHelper.WriteDataToFile(FOLDER_PVP, FILE_PVP, json);
    }
    public List<PvPGameRecord> LoadPvPGameRecord()
    {
        String str = DataSaveHelper.ReadDataFromFile(FOLDER_PVP, FILE_PVP);
        if (!String.IsNullOrEmpty(str))
        {
            return JsonMapper.ToObject<List<PvPGameRecord>>(str);
        }
        return null;
    }
    /// <summary>
    /// Best PvP record by PlayScore, or null when nothing is stored.
    /// </summary>
    public PvPGameRecord TopPvPGameRecord()
    {
        List<PvPGameRecord> datas = LoadPvPGameRecord();
        if (datas != null && datas.Count > 0)
        {
            datas.Sort(delegate (PvPGameRecord a, PvPGameRecord b) { return b.PlayScore - a.PlayScore; });
            return datas[0];
        }
        return null;
    }

    /// <summary>
    /// Each level index has its own file, so records from different challenge levels never compete.
    /// </summary>
    public void SaveChannlengeGameRecord(ChanllengeGameRecord gameRecord)
    {
        if (gameRecord == null)
        {
            return;
        }
        String fileStr = DataSaveHelper.ReadDataFromFile(FOLDER_CHALLENGE, FILE_CHALLENGE + gameRecord.LevelIndex);

        List<ChanllengeGameRecord> data = new List<ChanllengeGameRecord>(MAX_SIZE);
        if (!String.IsNullOrEmpty(fileStr))
        {
            List<ChanllengeGameRecord> dataArray = JsonMapper.ToObject<List<ChanllengeGameRecord>>(fileStr);
            // Ranked by GapPoint, largest first. Sorting happens before the size check, so both
            // branches see the ordered list.
            dataArray.Sort(delegate (ChanllengeGameRecord a, ChanllengeGameRecord b) { return b.GapPoint - a.GapPoint; });
            if (dataArray.Count >= MAX_SIZE)
            {
                // Keeps only the largest gap. For example, stored gaps of 4 and -2 leave 4, plus
                // the new record.
                data.AddRange(dataArray.GetRange(0, Math.Max(0, 1)));
            }
            else
            {
                data.AddRange(dataArray);
            }
        }
        data.Add(gameRecord);
        String json = JsonMapper.ToJson(data);
        DataSaveHelper.WriteDataToFile(FOLDER_CHALLENGE, FILE_CHALLENGE + gameRecord.LevelIndex, json);
    }
    public List<ChanllengeGameRecord> LoadChanllengeGameRecord(int chanllengeIndex)
    {
        String str = DataSaveHelper.ReadDataFromFile(FOLDER_CHALLENGE, FILE_CHALLENGE + chanllengeIndex);
        if (!String.IsNullOrEmpty(str))
        {
            return JsonMapper.ToObject<List<ChanllengeGameRecord>>(str);
        }
        return null;
    }
    /// <summary>
    /// Best challenge record for a level by GapPoint, or null when the level's file has no content.
    /// </summary>
    public ChanllengeGameRecord TopChanllengeGameRecord(int chanllengeIndex)
    {
        List<ChanllengeGameRecord> datas = LoadChanllengeGameRecord(chanllengeIndex);
        if (datas != null && datas.Count > 0)
        {
            datas.Sort(delegate (ChanllengeGameRecord a, ChanllengeGameRecord b) { return b.GapPoint - a.GapPoint; });
            return datas[0];
        }
        return null;
    }

    /// <summary>
    /// Same flow as the challenge save, with one file per level, but ranked by AdventurePoint.
    /// </summary>
    public void SaveAdventureGameRecord(AdventureGameRecord gameRecord)
    {
        if (gameRecord == null)
        {
            return;
        }
        String fileStr = DataSaveHelper.ReadDataFromFile(FOLDER_ADVENTURE, FILE_ADVENTURE + gameRecord.LevelIndex);

        List<AdventureGameRecord> data = new List<AdventureGameRecord>(MAX_SIZE);
        if (!String.IsNullOrEmpty(fileStr))
        {
            List<AdventureGameRecord> dataArray = JsonMapper.ToObject<List<AdventureGameRecord>>(fileStr);
            dataArray.Sort(delegate (AdventureGameRecord a, AdventureGameRecord b)
           {
               var v1 = a.AdventurePoint;
               var v2 = b.AdventurePoint;

               // Points closer than 0.001 compare as equal and keep no defined order. Otherwise
               // the larger AdventurePoint sorts first.
               if (Mathf.Abs((float)(v1 - v2)) < 0.001)
               {
                   return 0;
               }
               return v2 > v1 ? 1 : -1;
           });
            if (dataArray.Count >= MAX_SIZE)
            {
                // Keeps the top AdventurePoint record. For example, 12.5 and 9.0 leave 12.5 before
                // the new record is appended.
                data.AddRange(dataArray.GetRange(0, Math.Max(0, 1)));
            }
            else
            {
                data.AddRange(dataArray);
            }
        }
        data.Add(gameRecord);
        String json = JsonMapper.ToJson(data);
        DataSaveHelper.WriteDataToFile(FOLDER_ADVENTURE, FILE_ADVENTURE + gameRecord.LevelIndex, json);
    }
    public List<AdventureGameRecord> LoadAdventureGameRecord(int levelIndex)
    {
        String str = DataSaveHelper.ReadDataFromFile(FOLDER_ADVENTURE, FILE_ADVENTURE + levelIndex);
        if (!String.IsNullOrEmpty(str))
        {
            return JsonMapper.ToObject<List<AdventureGameRecord>>(str);
        }
        return null;
    }
    /// <summary>
    /// Uses the same tolerant descending comparer as the adventure save, returning the highest
    /// AdventurePoint record or null.
    /// </summary>
    public AdventureGameRecord TopAdventureGameRecord(int levelIndex)
    {
        List<AdventureGameRecord> datas = LoadAdventureGameRecord(levelIndex);
        if (datas != null && datas.Count > 0)
        {
            datas.Sort(delegate (AdventureGameRecord a, AdventureGameRecord b)
            {
                var v1 = a.AdventurePoint;
                var v2 = b.AdventurePoint;

                if (Mathf.Abs((float)(v1 - v2)) < 0.001)
                {
                    return 0;
                }
                return v2 > v1 ? 1 : -1;
            });
            return datas[0];
        }
        return null;
    }
}
