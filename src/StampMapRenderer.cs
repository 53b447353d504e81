/*
 * Keeps a scrolling R8 render texture of ground marks covering a 15 by 120 world strip along z,
 * and publishes it to shaders as a global texture with its z offset and texel sizes. AddStamp
 * queues stamps. LateUpdate first scrolls the map when the main camera has moved more than 8 units
 * past its anchor, then draws the queued stamps and empties the queue. World2RTPixel turns world
 * x,z into pixels using the same offset the scroll step raises, and every draw runs between
 * BeginDraw and EndDraw.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class StampMapRenderer : MonoBehaviour
{
    static readonly int pixelWidth = 256;

    static readonly float worldWidth = 15f;

    static readonly float worldHeight = 120f;

    RenderTexture _mStampRT, _mTempRT;

    int mRTWidth, mRTHeight;

    Material mStampMat;

    float mMapOffsetZ = -5f;

    Transform mCameraTrans;

    float mCameraPosZ;

    Vector3[] mRectangleVertices;

    Vector2[] mRectangleUvs;

    static readonly float refreshInterval = 8f;

    int mStampCount;
    int mStampBufferCount;

    int mGlobal_Stamp_Texture_ID = -1;
    int mGlobal_Stamp_OffsetZ_ID = -1;

    Dictionary<string, Texture2D> mStampBrushs = new Dictionary<string, Texture2D>();
    List<StampInfo> mStamps = new List<StampInfo>();

    private class StampInfo
    {
        public Vector2 p1;
        public Vector2 p2;
        public int size;
        public Texture2D brush;

        public void Set(Vector2 p1, Vector2 p2, int size, Texture2D brush)
        {
            this.p1 = p1;
            this.p2 = p2;
            this.size = size;
            this.brush = brush;
        }
    }

    void Awake()
    {
        mStampMat = new Material(Shader.Find("Custom/Brush"));

        mRTWidth = pixelWidth;
        
        // 256 * 120 / 15 gives 2048 rows, so pixels stay square over the world strip.
        mRTHeight = (int)(pixelWidth * worldHeight / worldWidth);

        _mStampRT = RenderTexture.GetTemporary(mRTWidth, mRTHeight, 0, RenderTextureFormat.R8);
        _mTempRT = RenderTexture.GetTemporary(mRTWidth, mRTHeight, 0, RenderTextureFormat.R8);

        Graphics.Blit(null, _mStampRT, mStampMat, (int)DrawType.Clear);

        mCameraTrans = Camera.main.transform;
        // The anchor starts at 5 and is not read from the camera; with offset -5, the map first
        // covers z from -5 to 115.
        mCameraPosZ = 5f;

        mGlobal_Stamp_Texture_ID = Shader.PropertyToID("_Global_Stamp_Texture");
        mGlobal_Stamp_OffsetZ_ID = Shader.PropertyToID("_Global_Stamp_OffsetZ");
        Shader.SetGlobalFloat(mGlobal_Stamp_OffsetZ_ID, mMapOffsetZ);
        Shader.SetGlobalTexture(mGlobal_Stamp_Texture_ID, _mStampRT);
        Shader.SetGlobalVector("_Global_Stamp_TexelSize", new Vector4(1f / worldWidth, 1f / worldHeight, 1f / mRTWidth, 1f / mRTHeight));

        mRectangleVertices = new Vector3[8];
        mRectangleUvs = new Vector2[] {
            new Vector2(0f, 0f),
            new Vector2(0f, 1f),
            new Vector2(0.5f, 0f),
            new Vector2(0.5f, 1f),
            new Vector2(0.5f, 0f),
            new Vector2(0.5f, 1f),
            new Vector2(1f, 0f),
            new Vector2(1f, 1f)
		};
    }

    void OnDestroy()
    {
        if (_mStampRT)
        {
            Shader.SetGlobalTexture(mGlobal_Stamp_Texture_ID, null);

            RenderTexture.ReleaseTemporary(_mStampRT);
            RenderTexture.ReleaseTemporary(_mTempRT);

            _mTempRT = null;
            _mStampRT = null;
        }

        Destroy(mStampMat);
    }

    void LateUpdate()
    {
        // offset map
        if (mCameraTrans.position.z - mCameraPosZ > refreshInterval)
        {
            // At most one 8-unit shift happens per frame, even if the camera moved further. The
            // map is copied to the temporary texture first so it can be redrawn shifted.
            mMapOffsetZ += refreshInterval;

            mCameraPosZ += refreshInterval;

            Graphics.Blit(_mStampRT, _mTempRT, mStampMat, (int)DrawType.Cover);

            BeginDraw(_mStampRT);

            // 2048 * 8 / 120 is about 136.5 rows. Raising the offset by 8 moves every stored z
            // that many rows down in World2RTPixel, so the copy is drawn h rows lower and the top
            // h rows get the Clear pass.
            float h = mRTHeight * refreshInterval / worldHeight;
            DrawTexture(_mTempRT, 0f, 0f, mRTWidth, h, DrawType.Clear);
            DrawTexture(_mTempRT, 0f, h, mRTWidth, mRTHeight, DrawType.Cover);

            EndDraw();

            Shader.SetGlobalFloat(mGlobal_Stamp_OffsetZ_ID, mMapOffsetZ);
        }

        // draw leave marks
        if (mStampBufferCount > 0)
        {
            BeginDraw(_mStampRT);

            for (int i = 0; i < mStampBufferCount; i++)
            {
                DrawStamp(mStamps[i]);
            }

            EndDraw();

            // Resetting the count keeps the pooled StampInfo objects for reuse by AddStamp.
            mStampBufferCount = 0;
        }
    }

    public void AddStamp(Vector3 p1, Vector3 p2, int size, string brush)
    {
        // Each brush name is loaded from Resources once and cached.
        if (!mStampBrushs.ContainsKey(brush))
        {
            mStampBrushs.Add(brush, Resources.Load<Texture2D>("Brush/" + brush));
        }

        // The pool grows only when every pooled entry is already queued; mStampCount is the pool
        // size and mStampBufferCount is the queued count.
        if (mStampCount == mStampBufferCount)
        {
            mStamps.Add(new StampInfo());
            mStampCount++;
        }
        mStamps[mStampBufferCount].Set(new Vector2(p1.x, p1.z), new Vector2(p2.x, p2.z), size, mStampBrushs[brush]);
        mStampBufferCount++;
    }

    Vector2 World2RTPixel(Vector2 pos)
    {
        // x 0 maps to column 128. z at the offset maps to row mRTHeight, and z 120 beyond it maps
        // to row 0.
        pos.x = (pos.x / worldWidth + 0.5f) * mRTWidth;
        pos.y = (1f - (pos.y - mMapOffsetZ) / worldHeight) * mRTHeight;
        return pos;
    }

    #region Base Draw

    void BeginDraw(RenderTexture target)
    {
        RenderTexture.active = target;
        GL.PushMatrix();
        // Sets pixel coordinates with y counted from the top edge; this push is undone in EndDraw,
        // so the two calls must pair.
        GL.LoadPixelMatrix(0f, mRTWidth, mRTHeight, 0f);
    }

    /*------------------------------ DrawType ------------------------------*/
    enum DrawType
    {
        BlendPreMultiply = 0,
        Clear = 1,
        Cover = 2
    }
    /*------------------------------ DrawType ------------------------------*/

    void DrawTexture(Texture srcTexture, float x, float y, float w, float h, DrawType drawType)
    {
        Graphics.DrawTexture(new Rect(x, y, w, h), srcTexture, mStampMat, (int)drawType);
    }

    void DrawStamp(StampInfo si)
    {
        // Size goes to the shader in the red channel scaled by 0.05, so size 10 gives 0.5.
        mStampMat.color = new Color(si.size * 0.05f, 1f, 1f);
        if (si.p1 == si.p2)
        {
            Vector2 p = World2RTPixel(si.p1);
            // A point stamp is a size-pixel square centred on the point; size >> 1 rounds odd
            // sizes down.
            Graphics.DrawTexture(new Rect(p.x - (si.size >> 1), p.y - (si.size >> 1), si.size, si.size), si.brush, mStampMat, (int)DrawType.BlendPreMultiply);
        }
        else
        {
            Vector2 p1 = World2RTPixel(si.p1);
            Vector2 p2 = World2RTPixel(si.p2);
            // n runs along the stroke and d across it, each half the size; size 8 from (0,0) to
            // (10,0) spans x -4 to 14 and y -4 to 4. The end quads take the brush's left and right
            // halves, and the middle quad keeps u at 0.5, stretching the brush's centre column
            // along the stroke.
            Vector2 n = (p2 - p1).normalized * (si.size * 0.5f);
            Vector2 d = new Vector2(-n.y, n.x);
            mRectangleVertices[0] = p1 - n - d;
            mRectangleVertices[1] = p1 - n + d;
            mRectangleVertices[2] = p1 - d;
            mRectangleVertices[3] = p1 + d;
            mRectangleVertices[4] = p2 - d;
            mRectangleVertices[5] = p2 + d;
            mRectangleVertices[6] = p2 + n - d;
            mRectangleVertices[7] = p2 + n + d;

            mStampMat.mainTexture = si.brush;
            mStampMat.SetPass((int)DrawType.BlendPreMultiply);
            GL.Begin(GL.TRIANGLE_STRIP);
            for (int i = 0; i < 8; i++)
            {
                GL.TexCoord(mRectangleUvs[i]);
                GL.Vertex(mRectangleVertices[i]);
            }
            GL.End();
        }
    }

    void EndDraw()
    {
        GL.PopMatrix();
        RenderTexture.active = null;
    }

    #endregion
}
