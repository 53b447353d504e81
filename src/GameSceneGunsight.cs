/*
 * A UI marker that tracks a Treasure on screen. Create instantiates the prefab under the root
 * canvas and attaches this component. Awake caches both cameras and starts the marker invisible.
 * Every Update then projects the target's gun sight point from the main camera to the screen and
 * back into the canvas camera's space. Show and Hide only change the group's alpha, and Hide also
 * clears the target. The lazy properties look up the root object, the "gunsight" child and their
 * components on first access and cache them.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameSceneGunsight : MonoBehaviour
{
    GameObject mGameSceneGunsight;
    Transform mGameSceneGunsightTransform;
    RectTransform mGameSceneGunsight_RectTransform;
    CanvasGroup mGameSceneGunsight_CanvasGroup;
    GameObject mgunsight;
    Transform mgunsightTransform;
    RectTransform mgunsight_RectTransform;
    CanvasRenderer mgunsight_CanvasRenderer;
    Image mgunsight_Image;

    public GameObject ccGameSceneGunsight
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed object as missing, so the cache is
            // filled again in that case.
            if (!mGameSceneGunsight)
            {
                mGameSceneGunsight = gameObject;
            }
            return mGameSceneGunsight;
        }
    }

    public Transform ccGameSceneGunsightTransform
    {
        get
        {
            if (!mGameSceneGunsightTransform)
            {
                mGameSceneGunsightTransform = ccGameSceneGunsight.transform;
            }
            return mGameSceneGunsightTransform;
        }
    }

    public RectTransform ccGameSceneGunsight_RectTransform
    {
        get
        {
            if (mGameSceneGunsight_RectTransform == null)
            {
                mGameSceneGunsight_RectTransform = ccGameSceneGunsight.GetComponent<RectTransform>();
            }
            return mGameSceneGunsight_RectTransform;
        }
    }

    public CanvasGroup ccGameSceneGunsight_CanvasGroup
    {
        get
        {
            if (mGameSceneGunsight_CanvasGroup == null)
            {
                mGameSceneGunsight_CanvasGroup = ccGameSceneGunsight.GetComponent<CanvasGroup>();
            }
            return mGameSceneGunsight_CanvasGroup;
        }
    }

    public GameObject ccgunsight
    {
        get
        {
            if (!mgunsight)
            {
                // The child is found by name among all descendants, so the prefab must keep a
                // child named "gunsight".
                mgunsight = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "gunsight");
            }
            return mgunsight;
        }
    }

    public Transform ccgunsightTransform
    {
        get
        {
            if (!mgunsightTransform)
            {
                mgunsightTransform = ccgunsight.transform;
            }
            return mgunsightTransform;
        }
    }

    public RectTransform ccgunsight_RectTransform
    {
        get
        {
            if (mgunsight_RectTransform == null)
            {
                mgunsight_RectTransform = ccgunsight.GetComponent<RectTransform>();
            }
            return mgunsight_RectTransform;
        }
    }

    public CanvasRenderer ccgunsight_CanvasRenderer
    {
        get
        {
            if (mgunsight_CanvasRenderer == null)
            {
                mgunsight_CanvasRenderer = ccgunsight.GetComponent<CanvasRenderer>();
            }
            return mgunsight_CanvasRenderer;
        }
    }

    public Image ccgunsight_Image
    {
        get
        {
            if (mgunsight_Image == null)
            {
                mgunsight_Image = ccgunsight.GetComponent<Image>();
            }
            return mgunsight_Image;
        }
    }

    public static GameSceneGunsight Create()
    {
        return YHUtils.Instantiate("UI/Prefabs/GameScene/GameSceneGunsight", YHUtils.RootCanvas.transform).AddComponent<GameSceneGunsight>();
    }
    /// <summary>
    /// While this is null or destroyed, Update leaves the marker where it last was.
    /// </summary>
    public Treasure target;
    Camera mMainCamera;
    Camera mCanvasCamera;
    void Awake()
    {
        mMainCamera = Camera.main;
        mCanvasCamera = YHUtils.RootCanvas.rootCanvas.worldCamera;
        // The marker starts transparent, so nothing shows until Show is called. Moving it to the
        // first sibling makes it draw behind the other UI under the same parent.
        ccGameSceneGunsight_CanvasGroup.alpha = 0;
        ccGameSceneGunsight_RectTransform.SetAsFirstSibling();
    }

    public void Show()
    {
        // SetUpdate(true) lets the 0.3 second fade run even while Time.timeScale is 0.
        this.ccGameSceneGunsight_CanvasGroup.DOFade(1, 0.3f).SetUpdate(true);
    }

    public void Hide()
    {
        target = null;
        // Killing a fade that is still running stops it from raising alpha again after it is set
        // to 0 below.
        this.ccGameSceneGunsight_CanvasGroup.DOKill();
        ccGameSceneGunsight_CanvasGroup.alpha = 0;
    }

    public void Update()
    {
        if(target)
        {
            // The point is shifted 0.6 world units down before projection. Storing it in a Vector2
            // drops the depth, so the next line converts it at depth zero.
            Vector2 screenPoint = mMainCamera.WorldToScreenPoint(target.gunSight.position - new Vector3(0, 0.6f,0));
            ccgunsightTransform.position = mCanvasCamera.ScreenToWorldPoint(screenPoint);
        }
    }
}
