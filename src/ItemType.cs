/*
 * Builds one item record from a master-data dictionary, deriving category, owning character and
 * per-character number from bit fields of a hex id: bits under 0xf0000 pick the Kind, bits under
 * 0xff00 hold a one-bit character flag, and the low byte gives index. Only cloth records read
 * akatsuka, matsu, iconName and closeness. Every record gets pose and unlock id lists, which are
 * empty, not null, when the data has none.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ItemType
{
    public enum Kind
    {
        Cloth = 0,
        Pose = 1,
        Face = 2,
        Item = 3,
        Serial = 4,
        Comment = 5
    }

    public ItemType(IDictionary item)
    {
        // The id is a hex string, e.g. "10105" gives 0x10105: Kind Cloth, character flag 0x100
        // (Osomatsu) and index 5.
        itemID = Convert.ToInt32(item["id"].ToString(), 16);

        switch (itemID & 0xf0000)
        {
            case 0x10000:
                kind = Kind.Cloth;
                break;
            case 0x20000:
                kind = Kind.Pose;
                break;
            case 0x30000:
                kind = Kind.Face;
                break;
            case 0x40000:
                kind = Kind.Item;
                break;
            case 0x50000:
                kind = Kind.Serial;
                break;
            case 0x60000:
                kind = Kind.Comment;
                break;
            // An unrecognised category nibble is logged and the item is treated as Serial instead
            // of failing.
            default:
                Debug.LogError("Error! Unknown kind. itemID:0x" + itemID.ToString("x5"));
                kind = Kind.Serial;
                break;
        }

        key = Convert.ToInt32(item["key"]);
        nameJP = item["nameJP"].ToString();
        if (kind == Kind.Cloth)
        {
            akatsuka = Convert.ToInt32(item["akatsuka"]);
            matsu = Convert.ToInt32(item["matsu"]);
            iconName = Convert.ToString(item["iconName"]);
            clotheCloseness = Convert.ToInt32(item["closeness"]);
        }
        else
        {
            // Non-cloth items get zero for both values; iconName stays null and clotheCloseness
            // stays 0.
            akatsuka = 0;
            matsu = 0;
        }

        IList poseList_hex = (IList)item["pose_list"];
        poseList = new List<int>();
        if (poseList_hex != null)
        {
            foreach (object pose in poseList_hex)
            {
                // Pose entries are hex strings like the id, while unlock entries below are read as
                // decimal numbers.
                int intPose = Convert.ToInt32(pose.ToString(), 16);
                poseList.Add(intPose);
            }
        }

        IList unlockItemID_hex = (IList)item["unlock_items"];
        unlockItemIDList = new List<int>();
        if (unlockItemID_hex != null)
        {
            foreach (object id in unlockItemID_hex)
            {
                unlockItemIDList.Add(Convert.ToInt32(id));
            }
        }
    }
    public int itemID { get; private set; }
    public int index
    {
        get
        {
            // The low byte's two hex digits are reread as a decimal number, so 0x12 yields 12, not
            // 18.
            return Convert.ToInt32((itemID & 0xff).ToString("x2"));
        }
    }

    public Kind kind { get; private set; }
    public int key { get; private set; }
    public string nameJP { get; private set; }
    public NeetType.Kind neetKind
    {
        get
        {
            // Exactly one flag bit must be set; a combination of bits or no bit maps to Other.
            switch (itemID & 0xff00)
            {
                case 0x100:
                    return NeetType.Kind.Osomatsu;
                case 0x200:
                    return NeetType.Kind.Karamatsu;
                case 0x400:
                    return NeetType.Kind.Choromatsu;
                case 0x800:
                    return NeetType.Kind.Ichimatsu;
                case 0x1000:
                    return NeetType.Kind.Juushimatsu;
                case 0x2000:
                    return NeetType.Kind.Todomatsu;
                default:
                    return NeetType.Kind.Other;
            }
        }
    }
    public int akatsuka { get; private set; }
    public int matsu { get; private set; }
    public string iconName { get; private set; }
    public int clotheCloseness { get; private set; }
    public List<int> poseList { get; private set; }
    public List<int> unlockItemIDList { get; private set; }
}
