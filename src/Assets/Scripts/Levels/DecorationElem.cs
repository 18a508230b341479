/*
 * Moves a decoration's transform between a scene object, a serializable DecorationInfo and a
 * '#'-separated text record. Initialize applies a DecorationInfo to the transform, and
 * CreateDecInfo captures the transform back. GetStringInfo writes the text form and UpdateParams
 * reads it into a DecorationInfo. Position and scale are local, while rotation is read and applied
 * as world euler angles.
 */
using UnityEngine;
using System.Globalization;

public class DecorationElem : MonoBehaviour
{
    public int id;
    public Cell.ENVIROTYPE enviroType;
    /// <summary>
    /// Exists only at runtime and is set by Initialize.
    /// </summary>
    [System.NonSerialized]
    public DecorationInfo decorInfo;
    public void Initialize(DecorationInfo info)
    {
        decorInfo = info;
        transform.localPosition = info.pos;
        transform.localScale = info.scale;
        // Rotation is set in world space, matching GetStringInfo and the DecorationInfo
        // constructor, which both read world euler angles.
        transform.rotation = Quaternion.Euler(info.rot);
    }

    public DecorationInfo CreateDecInfo()
    {
        return new DecorationInfo(this);
    }
    
    /// <summary>
    /// The format is id#type#x:y:z#x:y:z#x:y:z for position, rotation and scale, using invariant
    /// culture so decimals always use a dot. For example, id 3, type 2 at (1.5, 0, -2), rotated 90
    /// on Y with unit scale, gives 3#2#1.5:0:-2#0:90:0#1:1:1.
    /// </summary>
    public string GetStringInfo()
    {
        int idInfo = id;
        int typeInfo = (int)enviroType;

        float posX = transform.localPosition.x;
        float posY = transform.localPosition.y;
        float posZ = transform.localPosition.z;

        float rotX = transform.rotation.eulerAngles.x;
        float rotY = transform.rotation.eulerAngles.y;
        float rotZ = transform.rotation.eulerAngles.z;

        float scaleX = transform.localScale.x;
        float scaleY = transform.localScale.y;
        float scaleZ = transform.localScale.z;

        string result = idInfo + "#" + typeInfo + "#" + posX.ToString(CultureInfo.InvariantCulture) + ":" + posY.ToString(CultureInfo.InvariantCulture) + ":" + posZ.ToString(CultureInfo.InvariantCulture) + "#"
             + rotX.ToString(CultureInfo.InvariantCulture) + ":" + rotY.ToString(CultureInfo.InvariantCulture) + ":" + rotZ.ToString(CultureInfo.InvariantCulture) + "#" + scaleX.ToString(CultureInfo.InvariantCulture) + ":" + scaleY.ToString(CultureInfo.InvariantCulture) + ":" + scaleZ.ToString(CultureInfo.InvariantCulture);
        return result;
    }
}

[System.Serializable]
public class DecorationInfo
{
    public int id;
    public Cell.ENVIROTYPE enviroType;
    public Vector3 pos;
    public Vector3 rot;
    /// <summary>
    /// Defaults to zero, so an info whose record lacks a scale part keeps a zero scale.
    /// </summary>
    public Vector3 scale = Vector3.zero;

    public DecorationInfo()
    {
    }

    /// <summary>
    /// Vector3 is a struct, so these are copies taken now, and later transform changes don't alter
    /// this info.
    /// </summary>
    public DecorationInfo(DecorationElem decElem)
    {
        id = decElem.id;
        enviroType = decElem.enviroType;
        pos = decElem.transform.localPosition;
        rot = decElem.transform.eulerAngles;
        scale = decElem.transform.localScale;
    }

    /// <summary>
    /// Reads the GetStringInfo format leniently: a missing section or an unparsable number leaves
    /// the existing value. For example, "5#1" changes only the id and type. Floats are parsed with
    /// invariant culture to match the writer.
    /// </summary>
    public void UpdateParams(string str)
    {
        string[] strArray = str.Split('#');
        if (strArray.Length > 0)
        {
            int tempId = 0;
            if (int.TryParse(strArray[0], out tempId))
            {
                id = tempId;
            }
        }

        if (strArray.Length > 1)
        {
            int tempEnviroType = 0;
            if (int.TryParse(strArray[1], out tempEnviroType))
            {
                // The enum cast accepts any integer, including values with no named member.
                enviroType = (Cell.ENVIROTYPE)tempEnviroType;
            }
        }

        string[] PosArray = null;
        if (strArray.Length > 2)
        {
            PosArray = strArray[2].Split(':');
            float tempValue = 0.0f;
            if (PosArray.Length > 0)
            {
                if (float.TryParse(PosArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    pos.x = tempValue;
                }
            }
            if (PosArray.Length > 1)
            {
                if (float.TryParse(PosArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    pos.y = tempValue;
                }
            }
            if (PosArray.Length > 2)
            {
                if (float.TryParse(PosArray[2], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    pos.z = tempValue;
                }
            }
        }

        if (strArray.Length > 3)
        {
            PosArray = strArray[3].Split(':');
            float tempValue = 0.0f;
            if (PosArray.Length > 0)
            {
                if (float.TryParse(PosArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    rot.x = tempValue;
                }
            }
            if (PosArray.Length > 1)
            {
                if (float.TryParse(PosArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    rot.y = tempValue;
                }
            }
            if (PosArray.Length > 2)
            {
                if (float.TryParse(PosArray[2], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    rot.z = tempValue;
                }
            }
            
        }

        if (strArray.Length > 4)
        {
            PosArray = strArray[4].Split(':');
            float tempValue = 0.0f;
            if (PosArray.Length > 0)
            {
                if (float.TryParse(PosArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    scale.x = tempValue;
                }
            }
            if (PosArray.Length > 1)
            {
                if (float.TryParse(PosArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    scale.y = tempValue;
                }
            }
            if (PosArray.Length > 2)
            {
                if (float.TryParse(PosArray[2], NumberStyles.Float, CultureInfo.InvariantCulture, out tempValue))
                {
                    scale.z = tempValue;
                }
            }
        }
    }
}
