/*
 * Runs a level laid out along the z axis. Serialize builds map segments and elements from level
 * JSON, and ToJson writes the scene back in the same shape. Once Play sets the playing flag and a
 * host has been registered, LateUpdate follows the host's z each frame. On each pass it activates
 * upcoming elements, destroys passed ones, ranks players, reports progress and moves reused
 * segments ahead of the host. Riders join through AddPlayer, which gives every AI the host
 * reference whichever of the two is added first.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameWorldMap : MonoBehaviour
{
    /// <summary>
    /// Pairs a spawned segment with its length along z, as read from the level JSON; LateUpdate
    /// moves these pairs when it reuses segments.
    /// </summary>
    public class MapSegmentObject
    {
        public float length;

        public Transform segmentObject;
    }

    /// <summary>
    /// An element enters once its local z is less than this many units ahead of the host.
    /// </summary>
    public float ActivateRange = 50f;

    /// <summary>
    /// An active element is destroyed once its refz falls more than this far behind the host.
    /// </summary>
    public float DestroyRange = 25f;

    /// <summary>
    /// Spawn grid for InitPlayers: the width is split into this many lanes, and each AI gets its
    /// own row, aiGenerateGridHeight deep, starting at aiGenerateOffsetZ.
    /// </summary>
    public int aiGenerateWidthSegments = 7;

    public float aiGenerateWidth = 8f;

    public float aiGenerateGridHeight = 4f;

    public float aiGenerateOffsetZ = 4f;

    /// <summary>
    /// Segments keep being moved forward until the filled road reaches this far ahead of the host.
    /// </summary>
    public float cycleMapViewDistance = 100f;

    public Action onGameCompleted;

    public Action<Motorcycle, Motorcycle, int> onAIBeAttacked;

    private Transform mMapSegmentsNode;

    private Transform mMapElementsNode;

    private List<MapElement> mActivateds = new List<MapElement>();

    private List<Motorcycle> mPlayers = new List<Motorcycle>();

    /// <summary>
    /// Finish distance for gameProgress. Serialize sets it from the nearest Terminal element and
    /// leaves float.MaxValue when there is none, which keeps progress near zero.
    /// </summary>
    public float length = float.MaxValue;

    /// <summary>
    /// End of the last segment listed in the level data, computed by Serialize.
    /// </summary>
    public float mapLength;

    public float gameProgress;

    private bool mIsPlaying;

    private int mMapElementLength;

    private int mMapElementIndex;

    /// <summary>
    /// Elements in level order; mMapElementIndex is the next one to enter, so the data must list
    /// them by ascending z, which is the order ToJson writes.
    /// </summary>
    private MapElement[] mMapElements;

    private MotorcycleHost mHost;

    private Transform mHostTrans;

    /// <summary>
    /// Ring of segment objects reused by LateUpdate; mMapSegmentBufferIndex counts placements and
    /// is taken modulo the buffer length.
    /// </summary>
    private MapSegmentObject[] mMapSegmentBuffer;

    private int mMapSegmentBufferIndex;

    /// <summary>
    /// z at which the next reused segment is placed; it starts at mapLength.
    /// </summary>
    private float mCycleMapFillLength;

    public Transform mapSegmentsNode
    {
        get
        {
            // Unity's overloaded bool check also recreates the node after it has been destroyed.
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
            // At most one element is removed per frame, because RemoveAt shifts the indices and
            // the loop stops; the rest wait for later frames. An element already destroyed
            // elsewhere tests false and is dropped without another Destroy.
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
            // Only the next element is tested, and at most one enters per frame; this relies on
            // mMapElements being ordered by z.
            if (mMapElementIndex < mMapElementLength && mMapElements[mMapElementIndex].transform.localPosition.z - z < ActivateRange)
            {
                mMapElements[mMapElementIndex].Enter();
                mActivateds.Add(mMapElements[mMapElementIndex]);
                mMapElementIndex++;
            }
            SortPlayerRank();
            // Example: with the host at z 150 and length 300, progress is 0.5.
            gameProgress = z / length;
            // The clamp and the completion callback happen together, and only when a handler is
            // assigned.
            if (gameProgress > 1f && onGameCompleted != null)
            {
                gameProgress = 1f;
                onGameCompleted();
            }
            // Example: buffer lengths 20, 30 and 50 with mapLength 100. With the host at z 10 and
            // a view distance of 100, segment 0 moves to z 100 and the fill becomes 120. That
            // covers 110, so the loop stops, and segment 1 is used next.
            while (mCycleMapFillLength < z + cycleMapViewDistance)
            {
                MapSegmentObject mapSegmentObject = mMapSegmentBuffer[mMapSegmentBufferIndex % mMapSegmentBuffer.Length];
                mapSegmentObject.segmentObject.transform.localPosition = new Vector3(0f, 0f, mCycleMapFillLength);
                mCycleMapFillLength += mapSegmentObject.length;
                mMapSegmentBufferIndex++;
            }
        }
    }

    /// <summary>
    /// Forwards an AI's attack notification, subscribed in AddPlayer, to onAIBeAttacked.
    /// </summary>
    private void OnAIBeAttacked(Motorcycle sender, Motorcycle aggressor, int combo)
    {
        if (onAIBeAttacked != null)
        {
            onAIBeAttacked(sender, aggressor, combo);
        }
    }

    public void Play()
    {
        // LateUpdate does nothing until this flag is set; every current player is started as well.
        mIsPlaying = true;
        foreach (Motorcycle player in mPlayers)
        {
            player.Play();
        }
    }

    public void Stop()
    {
        mIsPlaying = false;
        foreach (Motorcycle player in mPlayers)
        {
            player.Stop();
        }
    }

    public void InitPlayers(List<AITemplate> aiList)
    {
        // Lanes are centred on x = 0. With width 8 and 4 lanes, laneWidth is 2 and the lane
        // centres are -3, -1, 1 and 3.
        float laneWidth = aiGenerateWidth / aiGenerateWidthSegments;
        float firstLaneX = (laneWidth - aiGenerateWidth) * 0.5f;
        float rowZ = aiGenerateOffsetZ;
        List<int> lanes = new List<int>(aiGenerateWidthSegments);
        foreach (AITemplate ai in aiList)
        {
            // Inserting each lane index at a random position no greater than itself builds a
            // random order of all lanes, so every AI tries the lanes in a fresh order.
            lanes.Clear();
            for (int i = 0; i < aiGenerateWidthSegments; i++)
            {
                lanes.Insert(UnityEngine.Random.Range(0, i + 1), i);
            }
            for (int j = 0; j < aiGenerateWidthSegments; j++)
            {
                Vector3 position = new Vector3(firstLaneX + lanes[j] * laneWidth, 0f, rowZ);
                // The test box spans one lane in x, y 0.05 to 0.95, and one row in z. The first
                // lane with no collider overlap gets the AI; if every lane is blocked, no AI is
                // created for that template.
                if (!Physics.CheckBox(position + new Vector3(0f, 0.5f, 0f), new Vector3(laneWidth * 0.5f, 0.45f, aiGenerateGridHeight * 0.5f)))
                {
                    MotorcycleAI.Create(this, ai).transform.position = position;
                    break;
                }
            }
            // The row advances for every template, spawned or not, so each AI sits one row further
            // along z.
            rowZ += aiGenerateGridHeight;
        }
    }

    public void SortPlayerRank()
    {
        // Sorts by descending z, so the rider furthest ahead gets rank 0.
        mPlayers.Sort((Motorcycle m1, Motorcycle m2) => m1.transform.position.z < m2.transform.position.z ? 1 : (m1.transform.position.z > m2.transform.position.z ? -1 : 0));
        for (int i = 0, count = mPlayers.Count; i < count; i++)
        {
            mPlayers[i].rank = i;
        }
    }

    /// <summary>
    /// Segments are written in child order with posZ truncated to int. Elements are written sorted
    /// by z, then x, then y, which is the order Serialize and LateUpdate rely on for activation.
    /// </summary>
    public JsonData ToJson()
    {
        JsonData jsonData = new JsonData();
        JsonData segments = new JsonData();
        segments.SetJsonType(JsonType.Array);
        foreach (Transform segment in mapSegmentsNode)
        {
            JsonData segmentData = new JsonData();
            segmentData["path"] = segment.name;
            segmentData["posZ"] = (int)segment.localPosition.z;
            segmentData["length"] = GameWorldUtils.CalcMapSegmentLength(segment.gameObject);
            segments.Add(segmentData);
        }
        jsonData["MapSegments"] = segments;
        JsonData elements = new JsonData();
        elements.SetJsonType(JsonType.Array);
        List<MapElement> list = new List<MapElement>();
        foreach (MapElement item in mapElementsNode.GetComponentsInChildren<MapElement>())
        {
            list.Add(item);
        }
        list.Sort(delegate (MapElement i1, MapElement i2)
        {
            if (i1.transform.localPosition.z > i2.transform.localPosition.z)
            {
                return 1;
            }
            if (i1.transform.localPosition.z == i2.transform.localPosition.z)
            {
                if (i1.transform.localPosition.x > i2.transform.localPosition.x)
                {
                    return 1;
                }
                if (i1.transform.localPosition.x == i2.transform.localPosition.x)
                {
                    if (i1.transform.localPosition.y > i2.transform.localPosition.y)
                    {
                        return 1;
                    }
                    if (i1.transform.localPosition.y == i2.transform.localPosition.y)
                    {
                        return 0;
                    }
                }
            }
            return -1;
        });
        foreach (MapElement element in list)
        {
            elements.Add(element.ToJson());
        }
        jsonData["MapElements"] = elements;
        return jsonData;
    }

    public void Serialize(string levelResPath, bool needShadowMap)
    {
        // Loads the level text from Resources and parses it with LitJson before building.
        Serialize(JsonMapper.ToObject(Resources.Load<TextAsset>(levelResPath).text), needShadowMap);
    }

    /// <summary>
    /// The segment list must not be empty, since mapLength reads its last entry; posZ and length
    /// are read as int, matching what ToJson writes.
    /// </summary>
    public void Serialize(JsonData jsonData, bool needShadowMap)
    {
        JsonData segments = jsonData["MapSegments"];
        int count = segments.Count;
        mMapSegmentBuffer = new MapSegmentObject[count];
        for (int i = 0; i < count; i++)
        {
            GameObject segment = YHUtils.Instantiate(segments[i]["path"].ToString(), mapSegmentsNode);
            segment.transform.localPosition = new Vector3(0f, 0f, (int)segments[i]["posZ"]);
            MapSegmentObject mapSegmentObject = new MapSegmentObject();
            mapSegmentObject.length = (int)segments[i]["length"];
            mapSegmentObject.segmentObject = segment.transform;
            mMapSegmentBuffer[i] = mapSegmentObject;
        }
        // Example: a last entry with posZ 180 and length 20 gives a mapLength of 200, and segment
        // reuse starts there.
        mapLength = mMapSegmentBuffer[count - 1].segmentObject.localPosition.z + mMapSegmentBuffer[count - 1].length;
        mCycleMapFillLength = mapLength;
        JsonData elements = jsonData["MapElements"];
        mMapElementLength = elements.Count;
        if (mMapElementLength > 0)
        {
            mMapElements = new MapElement[mMapElementLength];
        }
        // Reset before scanning so an earlier level's finish does not carry over; the nearest
        // Terminal element's world z plus 1 becomes the finish.
        length = float.MaxValue;
        for (int j = 0; j < mMapElementLength; j++)
        {
            JsonData elementData = elements[j];
            MapElement element = YHUtils.Instantiate(elementData["path"].ToString(), mapElementsNode).GetComponent<MapElement>();
            element.Serialize(elementData);
            mMapElements[j] = element;
            if (element.type == MapElementType.Terminal)
            {
                length = Mathf.Min(length, element.transform.position.z + 1f);
            }
        }
        // The shadow map block is optional; its numbers are unboxed through double, so they must
        // be stored as JSON doubles.
        if (needShadowMap && jsonData.Keys.Contains("ShadowMap"))
        {
            JsonData shadowMap = jsonData["ShadowMap"];
            GameWorldUtils.SetShadowMap(Resources.Load<Texture>(shadowMap["path"].ToString()), (float)(double)shadowMap["width"], (float)(double)shadowMap["height"], (float)(double)shadowMap["offset"]);
        }
    }

    public void AddPlayer(Motorcycle player)
    {
        // An AI gets the current host, which may be null, and its attack event is forwarded. Any
        // other player must be a MotorcycleHost; it becomes the host for every AI already in the
        // list.
        MotorcycleAI motorcycleAI = player as MotorcycleAI;
        if (motorcycleAI)
        {
            motorcycleAI.host = mHost;
            motorcycleAI.onBeAttacked += OnAIBeAttacked;
        }
        else
        {
            mHost = (MotorcycleHost)player;
            mHostTrans = mHost.transform;
            foreach (Motorcycle existing in mPlayers)
            {
                MotorcycleAI existingAI = existing as MotorcycleAI;
                if (existingAI)
                {
                    existingAI.host = mHost;
                }
            }
        }
        mPlayers.Add(player);
    }

    public void RemovePlayer(Motorcycle player)
    {
        // Removing the host clears the references, which stops LateUpdate's per-frame work.
        if (player as MotorcycleHost)
        {
            mHost = null;
            mHostTrans = null;
        }
        mPlayers.Remove(player);
    }
}
