using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one level: recycles road segments ahead of the host, activates and destroys map elements
/// around the host's z, ranks racers and reports progress.
/// </summary>
public class GameWorldMap : MonoBehaviour
{
    public class MapSegmentObject
    {
        public float length;

        public Transform segmentObject;
    }

    public float ActivateRange = 50f;

    public float DestroyRange = 25f;

    public int aiGenerateWidthSegments = 7;

    public float aiGenerateWidth = 8f;

    public float aiGenerateGridHeight = 4f;

    public float aiGenerateOffsetZ = 4f;

    public float cycleMapViewDistance = 100f;

    public Action onGameCompleted;

    public Action<Motorcycle, Motorcycle, int> onAIBeAttacked;

    private Transform mMapSegmentsNode;

    private Transform mMapElementsNode;

    private List<MapElement> mActivateds = new List<MapElement>();

    private List<Motorcycle> mPlayers = new List<Motorcycle>();

    /// <summary>
    /// float.MaxValue until a Terminal element sets it, which keeps progress near 0 on levels with
    /// no finish.
    /// </summary>
    public float length = float.MaxValue;

    public float mapLength;

    public float gameProgress;

    private bool mIsPlaying;

    private int mMapElementLength;

    private int mMapElementIndex;

    private MapElement[] mMapElements;

    private MotorcycleHost mHost;

    private Transform mHostTrans;

    private MapSegmentObject[] mMapSegmentBuffer;

    private int mMapSegmentBufferIndex;

    private float mCycleMapFillLength;

    public Transform mapSegmentsNode
    {
        get
        {
            if (!mMapSegmentsNode)
            {
                mMapSegmentsNode = YHUtils.AddChild(new GameObject("MapSegments"), transform).transform;
            }
            return mMapSegmentsNode;
        }
    }

    public Transform mapElementsNode
    {
        get
        {
            if (!mMapElementsNode)
            {
                mMapElementsNode = YHUtils.AddChild(new GameObject("MapElements"), transform).transform;
            }
            return mMapElementsNode;
        }
    }

    public List<Motorcycle> players => mPlayers;

    private void LateUpdate()
    {
        if (mIsPlaying && mHostTrans)
        {
            float z = mHostTrans.localPosition.z;
            // At most one stale or far-behind element is removed per frame; the break avoids
            // skipping entries after RemoveAt.
            for (int i = 0; i < mActivateds.Count; i++)
            {
                if (mActivateds[i])
                {
                    if (z - mActivateds[i].refz > DestroyRange)
                    {
                        Destroy(mActivateds[i].gameObject);
                        mActivateds.RemoveAt(i);
                        break;
                    }
                    continue;
                }
                mActivateds.RemoveAt(i);
                break;
            }
            // Elements activate one per frame in array order, so the JSON must list them by
            // ascending z.
            if (mMapElementIndex < mMapElementLength && mMapElements[mMapElementIndex].transform.localPosition.z - z < ActivateRange)
            {
                mMapElements[mMapElementIndex].Enter();
                mActivateds.Add(mMapElements[mMapElementIndex]);
                mMapElementIndex++;
            }
            SortPlayerRank();
            gameProgress = z / length;
            // Progress is only clamped when a completion handler exists, and the handler fires on
            // every frame past the end.
            if (gameProgress > 1f && onGameCompleted != null)
            {
                gameProgress = 1f;
                onGameCompleted();
            }
            // Segments are reused round-robin and placed end to end until they cover
            // cycleMapViewDistance ahead; e.g. at z 400 with distance 100, segments are placed
            // until the fill reaches 500.
            while (mCycleMapFillLength < z + cycleMapViewDistance)
            {
                MapSegmentObject mapSegmentObject = mMapSegmentBuffer[mMapSegmentBufferIndex % mMapSegmentBuffer.Length];
                mapSegmentObject.segmentObject.transform.localPosition = new Vector3(0f, 0f, mCycleMapFillLength);
                mCycleMapFillLength += mapSegmentObject.length;
                mMapSegmentBufferIndex++;
            }
        }
    }

    private void OnAIBeAttacked(Motorcycle sender, Motorcycle aggressor, int combo)
    {
        if (onAIBeAttacked != null)
        {
            onAIBeAttacked(sender, aggressor, combo);
        }
    }

    public void Play()
    {
        mIsPlaying = true;
        foreach (Motorcycle mPlayer in mPlayers)
        {
            mPlayer.Play();
        }
    }

    public void Stop()
    {
        mIsPlaying = false;
        foreach (Motorcycle mPlayer in mPlayers)
        {
            mPlayer.Stop();
        }
    }

    public void InitPlayers(List<AITemplate> aiList)
    {
        // Lane width and first lane centre; e.g. width 8 and 7 segments gives lanes 8/7 apart
        // starting at -3.43.
        float num = aiGenerateWidth / (float)aiGenerateWidthSegments;
        float num2 = (num - aiGenerateWidth) * 0.5f;
        float num3 = aiGenerateOffsetZ;
        List<int> list = new List<int>(aiGenerateWidthSegments);
        foreach (AITemplate ai in aiList)
        {
            list.Clear();
            for (int i = 0; i < aiGenerateWidthSegments; i++)
            {
                // Random insertion builds a random permutation of the lane indices.
                list.Insert(UnityEngine.Random.Range(0, i + 1), i);
            }
            for (int j = 0; j < aiGenerateWidthSegments; j++)
            {
                Vector3 vector = new Vector3(num2 + (float)list[j] * num, 0f, num3);
                // The first free lane in the row gets the AI; if every lane is blocked the AI is
                // skipped but its row is still used.
                if (!Physics.CheckBox(vector + new Vector3(0f, 0.5f, 0f), new Vector3(num * 0.5f, 0.45f, aiGenerateGridHeight * 0.5f)))
                {
                    MotorcycleAI.Create(this, ai).transform.position = vector;
                    break;
                }
            }
            // Each AI takes the next row forward, whether placed or not.
            num3 += aiGenerateGridHeight;
        }
    }

    public void SortPlayerRank()
    {
        // Descending z, so rank 0 is the racer furthest ahead.
        mPlayers.Sort((Motorcycle m1, Motorcycle m2) => (!(m1.transform.position.z < m2.transform.position.z)) ? ((!(m1.transform.position.z > m2.transform.position.z)) ? 0 : (-1)) : 1);
        int i = 0;
        for (int count = mPlayers.Count; i < count; i++)
        {
            mPlayers[i].rank = i;
        }
    }

    public JsonData ToJson()
    {
        JsonData jsonData = new JsonData();
        JsonData jsonData2 = new JsonData();
        jsonData2.SetJsonType(JsonType.Array);
        foreach (Transform item2 in mapSegmentsNode)
        {
            JsonData jsonData3 = new JsonData();
            jsonData3["path"] = item2.name;
            jsonData3["posZ"] = (int)item2.localPosition.z;
            jsonData3["length"] = GameWorldUtils.CalcMapSegmentLength(item2.gameObject);
            jsonData2.Add(jsonData3);
        }
        jsonData["MapSegments"] = jsonData2;
        JsonData jsonData4 = new JsonData();
        jsonData4.SetJsonType(JsonType.Array);
        List<MapElement> list = new List<MapElement>();
        MapElement[] componentsInChildren = mapElementsNode.GetComponentsInChildren<MapElement>();
        foreach (MapElement item in componentsInChildren)
        {
            list.Add(item);
        }
        // Ordered by z, then x, then y, giving the ascending-z order LateUpdate relies on.
        list.Sort(delegate (MapElement i1, MapElement i2)
        {
            float z2 = i1.transform.localPosition.z;
            Vector3 localPosition = i2.transform.localPosition;
            if (z2 > localPosition.z)
            {
                return 1;
            }
            float z3 = i1.transform.localPosition.z;
            Vector3 localPosition2 = i2.transform.localPosition;
            if (z3 == localPosition2.z)
            {
                float x = i1.transform.localPosition.x;
                Vector3 localPosition3 = i2.transform.localPosition;
                if (x > localPosition3.x)
                {
                    return 1;
                }
                float x2 = i1.transform.localPosition.x;
                Vector3 localPosition4 = i2.transform.localPosition;
                if (x2 == localPosition4.x)
                {
                    float y = i1.transform.localPosition.y;
                    Vector3 localPosition5 = i2.transform.localPosition;
                    if (y > localPosition5.y)
                    {
                        return 1;
                    }
                    float y2 = i1.transform.localPosition.y;
                    Vector3 localPosition6 = i2.transform.localPosition;
                    if (y2 == localPosition6.y)
                    {
                        return 0;
                    }
                }
            }
            return -1;
        });
        foreach (MapElement item3 in list)
        {
            jsonData4.Add(item3.ToJson());
        }
        jsonData["MapElements"] = jsonData4;
        return jsonData;
    }

    public void Serialize(string levelResPath, bool needShadowMap)
    {
        Serialize(JsonMapper.ToObject(Resources.Load<TextAsset>(levelResPath).text), needShadowMap);
    }

    public void Serialize(JsonData jsonData, bool needShadowMap)
    {
        JsonData jsonData2 = jsonData["MapSegments"];
        int count = jsonData2.Count;
        mMapSegmentBuffer = new MapSegmentObject[count];
        for (int i = 0; i < count; i++)
        {
            GameObject gameObject = YHUtils.Instantiate(jsonData2[i]["path"].ToString(), mapSegmentsNode);
            gameObject.transform.localPosition = new Vector3(0f, 0f, (int)jsonData2[i]["posZ"]);
            MapSegmentObject mapSegmentObject = new MapSegmentObject();
            mapSegmentObject.length = (int)jsonData2[i]["length"];
            mapSegmentObject.segmentObject = gameObject.transform;
            mMapSegmentBuffer[i] = mapSegmentObject;
        }
        // Requires at least one segment; the last segment's end marks where recycling starts
        // filling.
        mapLength = mMapSegmentBuffer[count - 1].segmentObject.localPosition.z + mMapSegmentBuffer[count - 1].length;
        mCycleMapFillLength = mapLength;
        JsonData jsonData3 = jsonData["MapElements"];
        mMapElementLength = jsonData3.Count;
        if (mMapElementLength > 0)
        {
            mMapElements = new MapElement[mMapElementLength];
        }
        length = float.MaxValue;
        for (int j = 0; j < mMapElementLength; j++)
        {
            JsonData jsonData4 = jsonData3[j];
            MapElement component = YHUtils.Instantiate(jsonData4["path"].ToString(), mapElementsNode).GetComponent<MapElement>();
            component.Serialize(jsonData4);
            mMapElements[j] = component;
            if (component.type == MapElementType.Terminal)
            {
                // The finish is the nearest Terminal element plus 1 unit.
                length = Mathf.Min(length, component.transform.position.z + 1f);
            }
        }
        if (needShadowMap && jsonData.Keys.Contains("ShadowMap"))
        {
            JsonData jsonData5 = jsonData["ShadowMap"];
            // LitJson reads these as doubles, so the JSON values must hold a decimal point or the
            // cast fails.
            GameWorldUtils.SetShadowMap(Resources.Load<Texture>(jsonData5["path"].ToString()), (float)(double)jsonData5["width"], (float)(double)jsonData5["height"], (float)(double)jsonData5["offset"]);
        }
    }

    public void AddPlayer(Motorcycle player)
    {
        MotorcycleAI motorcycleAI = player as MotorcycleAI;
        if (motorcycleAI)
        {
            motorcycleAI.host = mHost;
            motorcycleAI.onBeAttacked += OnAIBeAttacked;
        }
        else
        {
            // Any non-AI player is taken as the host; AIs added before it are pointed at it here.
            mHost = (MotorcycleHost)player;
            mHostTrans = mHost.transform;
            foreach (Motorcycle mPlayer in mPlayers)
            {
                MotorcycleAI motorcycleAI2 = mPlayer as MotorcycleAI;
                if (motorcycleAI2)
                {
                    motorcycleAI2.host = mHost;
                }
            }
        }
        mPlayers.Add(player);
    }

    public void RemovePlayer(Motorcycle player)
    {
        if (player as MotorcycleHost)
        {
            mHost = null;
            mHostTrans = null;
        }
        mPlayers.Remove(player);
    }
}
