/*
 * Models one character from saved data: the constructor derives Rank from closeness against
 * GameModel.rankThresholdList, and init then picks the current cloth and calls LotPoseFace, which
 * draws an owned pose and a weighted face and composes FileName from them. A single pending
 * comment is set by rank-ups, save data and every tenth tap, handed out once by GetAndClearComment
 * and written back by GetMetas. The Kind comes from parsing Name on every access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class NeetType
{   
    public enum Kind
    {
        Osomatsu = 1,
        Karamatsu = 2,
        Choromatsu = 3,
        Ichimatsu = 4,
        Juushimatsu = 5,
        Todomatsu = 6,
        Other = 7,
    }

    public enum PopupMark
    {
        Blank = 0,
        Star = 1,
        Heart = 2,
    }

    /// <summary>
    /// Set by LotPoseFace: Heart for a drawn face index above 1, otherwise Star.
    /// </summary>
    public PopupMark popupMarkType = PopupMark.Star;

    private const int COMMENT_TAP_COUNT = 10;

    private int clothItemID;

    /// <summary>
    /// Counts down per OnTapped; at zero a normal comment may be drawn and the count restarts.
    /// </summary>
    private int commentRestTapCount = COMMENT_TAP_COUNT;

    private int rankUpThreshold;

    private string comment = string.Empty;

    public NeetType(object source)
    {
        IDictionary item = source as IDictionary;
        Name = item["character_name"].ToString();
        Closeness = Convert.ToDouble(item["closeness"]);
        var thresholdList = GameModel.rankThresholdList;
        Rank = 1;
        rankUpThreshold = int.MaxValue;
        // Counts the thresholds reached until the first unmet one, which becomes the next rank-up
        // point; e.g. thresholds 10, 30, 60 and closeness 35 give Rank 3 and 60. Past them all the
        // next point stays int.MaxValue.
        foreach (var threshold in thresholdList)
        {
            if (threshold <= Closeness)
            {
                Rank += 1;
            }
            else
            {
                rankUpThreshold = threshold;
                break;
            }
        }

        // Later rank-ups in IncreaseCloseness do not update this value.
        if (Rank < 6)
        {
            CloseNessSuccessProbability = 50.0f;
        }
        else
        {
            CloseNessSuccessProbability = 40.0f;
        }

        object commentHexObject = item["comment"];
        comment = (commentHexObject == null)
            ? string.Empty
            : commentHexObject.ToString();
        UnlockLevel = Convert.ToInt32(item["unlock_level"]);
        object clothItemIDHexObject = item["cloth_item_id"];
        // 0 means no saved cloth; init then picks the first owned one.
        if (clothItemIDHexObject == null)
        {
            clothItemID = 0;
        }
        else
        {
            clothItemID = Convert.ToInt32(clothItemIDHexObject);
        }
    }

    //セーブしたファイルを読み込んで、データに値を入れる
    public void init()
    {
        // Cloth is chosen in order from the scene's per-name selection, the first owned cloth when
        // no id was saved, or the saved id, falling back to the first owned cloth when First finds
        // no match and throws. LotPoseFace needs Cloth to be set.
        if (Linker.Get<MainSceneController>().temporarySaveClotheType.ContainsKey(Name))
        {
            Cloth = Linker.Get<MainSceneController>().temporarySaveClotheType[Name];
        }
        else if (clothItemID == 0)
        {
            var clothList = GetItemList(ItemType.Kind.Cloth);
            Cloth = clothList[0];
        }
        else
        {
            try
            {
                Cloth = GameModel.itemList.First(item => item.itemID == clothItemID);
            }
            catch { Debug.LogError("Error! clothItemID not found. clothItemID:0x" + clothItemID.ToString("x5")); Cloth = GetItemList(ItemType.Kind.Cloth)[0]; }
        }

        LotPoseFace();
    }

    // 各ニートのjsonにはないので明示的に実装
    public object GetMetas()
    {
        var clotheId = 0;
        // A null Cloth saves as 0, which the constructor reads as no saved cloth, so this
        // dictionary round-trips through the constructor.
        if (Cloth != null)
        {
            clotheId = Cloth.itemID;
        }
        IDictionary meta = new Hashtable();
        meta.Add("character_name", Name);
        meta.Add("closeness", Closeness);
        meta.Add("comment", comment);
        meta.Add("unlock_level", UnlockLevel);
        // item id
        meta.Add("cloth_item_id", clotheId);

        return meta;
    }

    public string Name { get; private set; }

    public double Closeness { get; private set; }

    public void IncreaseCloseness(int increaseValue)
    {
        // Several thresholds can pass in one call; each rank gained overwrites comment, so only
        // the last rank's text remains. Keys are the kind's first letter plus the two-digit rank,
        // e.g. "K03" for Karamatsu at rank 3.
        Closeness += increaseValue;
        while (rankUpThreshold <= Closeness)
        {
            Rank += 1;
            // Past the last threshold, as in the constructor, no rank is left to reach.
            rankUpThreshold = Rank - 1 < GameModel.rankThresholdList.Count ? GameModel.rankThresholdList[Rank - 1] : int.MaxValue;
            string key = kind.ToString().Substring(0, 1)+ Rank.ToString("00");
            comment = GameModel.rankUpCommentTable[key];
        }
    }

    public double CloseNessSuccessProbability { get; set; }

    public int Rank { get; set; }

    //セーブデータを設定する
    public void SetFukidashiComent(string Comment)
    {
        comment = Comment;
    }

    public string GetAndClearComment()
    {
        // Later calls return empty until a rank-up, tap or SetFukidashiComent sets a new comment.
        string comment = this.comment;
        this.comment = string.Empty;
        return comment;
    }

    public int UnlockLevel { get; private set; }

    public ItemType Cloth { get; set; }

    public void LotPoseFace()
    {
        StatusDataRecorder model = GameModel.Get<StatusDataRecorder>();
        // FileName is built as lowercase kind, then "_p" plus pose number, "_c" plus cloth number
        // and "_f" plus face number, each number in two digits.
        FileName = kind.ToString().ToLower();

        // Pose
        List<int> havingPoses = new List<int>();
        if(Cloth.poseList.Count == 0)
        {
            Debug.LogError("Error! Cloth.poseList.Count is 0.");
        }
        // Only owned poses of the current cloth are candidates; both empty cases are only logged
        // before the lottery runs.
        foreach(int itemID in Cloth.poseList)
        {
            if (model.GetHavingItemNum(itemID) > 0)
            {
                havingPoses.Add(itemID);
            }
        }
        if(havingPoses.Count == 0)
        {
            Debug.LogError("Error! poseList.Count is 0.");
        }

        int poseItemID = Linker.Get<LotteryConsole>().Lottery<int>(havingPoses);
        Pose = GameModel.itemList.First(item => item.itemID == poseItemID);
        FileName += "_p" + (Pose.index + 1).ToString("00");

        // Cloth index 5 is written as 7, e.g. pose index 9 with cloth index 5 gives "_p10_c07".
        if(Cloth.index == 5)
        {
            FileName += "_c" + (Cloth.index + 2).ToString("00");
        }
        else
        {
            FileName += "_c" + (Cloth.index + 1).ToString("00");
        }

        // face
        int clothIndex = Cloth.index;
        // The face table key is the kind's first letter plus letters for cloth and pose index,
        // with cloth 5 mapped to 6 and its pose indexes capped at 7: Osomatsu, cloth 5, pose 9
        // gives "OGH".
        if(clothIndex == 5)
        {
            clothIndex++;
        }

        int poseIndex = Pose.index;
        if(clothIndex == 6 && poseIndex > 7)
        {
            poseIndex = 7;
        }

        IList faceLookup = GameModel.GetFaceLotTable();
        string faceClothePoseStatus = kind.ToString().Substring(0, 1) 
                                    + ((char)('A' + clothIndex)).ToString()
                                    + ((char)('A' + poseIndex)).ToString();
        foreach (IDictionary item in faceLookup){
            string faceClothePose = item["neet_cloth_pose"].ToString();
            if (faceClothePose == faceClothePoseStatus)
            {
                int lotFaceIndex = 0;
                string faceList = item["face_list"].ToString();
                // Five-letter face lists use the normal weights and other lengths the rare ones;
                // the drawn letter minus 'A' is the face index.
                if (faceList.Count() == 5)
                {
                    int iLot = Lot(GameModel.lotFaceRateList);
                    lotFaceIndex = (int)faceList.Substring(iLot, 1)[0] - 'A';
                }
                else
                {
                    int iLot = Lot(GameModel.lotFaceRateRareList);
                    lotFaceIndex = (int)faceList.Substring(iLot, 1)[0] - 'A';
                }

                //獲得しづらい
                popupMarkType = (lotFaceIndex > 1) ? PopupMark.Heart : PopupMark.Star;

                // Face indexes 0 and 1 both give "_f01" and higher ones their own number, except
                // index 10, which gives "_f11" only when FileName contains "_p11_c07" past its
                // start and otherwise appends nothing and keeps scanning rows.
                if( lotFaceIndex +1 == 11 )
                {
                    if(FileName.IndexOf("_p11_c07") > 0)
                    {
                        FileName += "_f" + (lotFaceIndex + 1).ToString("00");
                        break;
                    }
                } else{
                    if(lotFaceIndex == 0)
                    {
                        FileName += "_f" + (lotFaceIndex + 1).ToString("00");
                        break;
                    }else{
                        FileName += "_f" + (lotFaceIndex).ToString("00");
                        break;
                    }
                }
            }
        }
    }

    private int Lot(List<float> list)
    {
        // Weighted pick: a point in [0, sum] is reduced by each weight until it reaches zero;
        // weights 50, 30, 20 with point 65 go to 15 then -15, giving index 1.
        var sum = list.Sum();
        float rate = UnityEngine.Random.Range(0, sum);
        int iResult = 0;
        foreach (float value in list)
        {
            rate -= value;
            if (rate <= 0)
            {
                break;
            }
            iResult++;
        }
        return iResult;
    }

    public ItemType Pose { get; private set; }

    public string FileName { get; private set; }

    private List<ItemType> GetItemList(ItemType.Kind checkKind, bool checkHaving = true)
    {
        // Results keep GameModel.itemList order, so [0] is the first matching item there.
        List<ItemType> resultList = new List<ItemType>();
        StatusDataRecorder model = GameModel.Get<StatusDataRecorder>();
        foreach (ItemType item in GameModel.itemList)
        {
            if(item.kind == checkKind && item.neetKind == kind)
            {
                if(checkHaving)
                {
                    bool existsSelectedItem = model.GetHavingItemNum(item.itemID) > 0;
                    if(existsSelectedItem)
                    {
                        resultList.Add(item);
                    }
                }
                else
                {
                    resultList.Add(item);
                }
            }
        }
        return resultList;
    }
    public List<ItemType> GetClothList(bool checkHaving = true)
    {
        return GetItemList(ItemType.Kind.Cloth, checkHaving);
    }

    /// <summary>
    /// Enum.Parse ignores case and throws if Name matches no member.
    /// </summary>
    public Kind kind { get { return (Kind)Enum.Parse(typeof(Kind), Name, true); } }

    public void OnTapped()
    {
        // The count resets even when a comment is pending; only an empty comment is replaced.
        // Random.Range with ints excludes the maximum, so the index stays inside the list.
        --commentRestTapCount;
        if (0 >= commentRestTapCount)
        {
            commentRestTapCount = COMMENT_TAP_COUNT;
            if (string.IsNullOrEmpty(comment))
            {
                string key = kind.ToString().Substring(0, 1) + Rank.ToString("00");
                var norecoms = GameModel.normalCommentTable[key];
                int index = UnityEngine.Random.Range(0, norecoms.Count);
                comment = norecoms[index];
            }
        }
    }

    public int GetHavingRate()
    {
        // Owned share of this character's cloth and pose items in percent; 3 of 8 is 37.5, which
        // Math.Round takes to the even value 38.
        int total = 0;
        int currentHave = 0;

        total += GetItemList(ItemType.Kind.Cloth, false).Count;
        currentHave += GetItemList(ItemType.Kind.Cloth, true).Count;

        total += GetItemList(ItemType.Kind.Pose, false).Count;
        currentHave += GetItemList(ItemType.Kind.Pose, true).Count;

        return (int)Math.Round((float)currentHave / (float)total * 100);
    }
}
