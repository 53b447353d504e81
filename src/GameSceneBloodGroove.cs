/*
 * Shows a motorcycle's HP as a text label and a fill image, and looks up each child object and
 * component lazily, caching it on first access. Create instantiates the prefab under a parent and
 * attaches this component, and Awake makes it fully transparent, so nothing is visible until Show
 * is called. Each frame, Update compares the player's HP with the last value it displayed. When
 * they differ, it refreshes the label and fill and restarts a vertical punch tween on rootNode.
 * Show and Hide fade the canvas group with tweens that ignore Unity's time scale, and each first
 * stops any fade already running.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class GameSceneBloodGroove : MonoBehaviour
{
    private GameObject mGameSceneBloodGroove;
    public GameObject ccGameSceneBloodGroove
    {
        get
        {
            // The bool test uses Unity's overloaded null check, so a destroyed object counts as
            // missing and is fetched again.
            if (!mGameSceneBloodGroove)
            {
                mGameSceneBloodGroove = gameObject;
            }
            return mGameSceneBloodGroove;
        }
    }
    private Transform mGameSceneBloodGrooveTransform;
    public Transform ccGameSceneBloodGrooveTransform
    {
        get
        {
            if (!mGameSceneBloodGrooveTransform)
            {
                mGameSceneBloodGrooveTransform = ccGameSceneBloodGroove.transform;
            }
            return mGameSceneBloodGrooveTransform;
        }
    }
    private RectTransform mGameSceneBloodGroove_RectTransform;
    public RectTransform ccGameSceneBloodGroove_RectTransform
    {
        get
        {
            if (mGameSceneBloodGroove_RectTransform == null)
            {
                mGameSceneBloodGroove_RectTransform = ccGameSceneBloodGroove.GetComponent<RectTransform>();
            }
            return mGameSceneBloodGroove_RectTransform;
        }
    }
    private CanvasGroup mGameSceneBloodGroove_CanvasGroup;
    public CanvasGroup ccGameSceneBloodGroove_CanvasGroup
    {
        get
        {
            if (mGameSceneBloodGroove_CanvasGroup == null)
            {
                mGameSceneBloodGroove_CanvasGroup = ccGameSceneBloodGroove.GetComponent<CanvasGroup>();
            }
            return mGameSceneBloodGroove_CanvasGroup;
        }
    }


    private GameObject mrootNode;
    public GameObject ccrootNode
    {
        get
        {
            if (!mrootNode)
            {
                // The name must match a child in the prefab. If the lookup returns null, nothing
                // is cached, and the search runs again on the next access.
                mrootNode = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "rootNode");
            }
            return mrootNode;
        }
    }
    private Transform mrootNodeTransform;
    public Transform ccrootNodeTransform
    {
        get
        {
            if (!mrootNodeTransform)
            {
                mrootNodeTransform = ccrootNode.transform;
            }
            return mrootNodeTransform;
        }
    }
    private RectTransform mrootNode_RectTransform;
    public RectTransform ccrootNode_RectTransform
    {
        get
        {
            if (mrootNode_RectTransform == null)
            {
                mrootNode_RectTransform = ccrootNode.GetComponent<RectTransform>();
            }
            return mrootNode_RectTransform;
        }
    }
    private CanvasRenderer mrootNode_CanvasRenderer;
    public CanvasRenderer ccrootNode_CanvasRenderer
    {
        get
        {
            if (mrootNode_CanvasRenderer == null)
            {
                mrootNode_CanvasRenderer = ccrootNode.GetComponent<CanvasRenderer>();
            }
            return mrootNode_CanvasRenderer;
        }
    }
    private Image mrootNode_Image;
    public Image ccrootNode_Image
    {
        get
        {
            if (mrootNode_Image == null)
            {
                mrootNode_Image = ccrootNode.GetComponent<Image>();
            }
            return mrootNode_Image;
        }
    }

    private GameObject mHPImage;
    public GameObject ccHPImage
    {
        get
        {
            if (!mHPImage)
            {
                mHPImage = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "HPImage");
            }
            return mHPImage;
        }
    }
    private Transform mHPImageTransform;
    public Transform ccHPImageTransform
    {
        get
        {
            if (!mHPImageTransform)
            {
                mHPImageTransform = ccHPImage.transform;
            }
            return mHPImageTransform;
        }
    }
    private RectTransform mHPImage_RectTransform;
    public RectTransform ccHPImage_RectTransform
    {
        get
        {
            if (mHPImage_RectTransform == null)
            {
                mHPImage_RectTransform = ccHPImage.GetComponent<RectTransform>();
            }
            return mHPImage_RectTransform;
        }
    }
    private CanvasRenderer mHPImage_CanvasRenderer;
    public CanvasRenderer ccHPImage_CanvasRenderer
    {
        get
        {
            if (mHPImage_CanvasRenderer == null)
            {
                mHPImage_CanvasRenderer = ccHPImage.GetComponent<CanvasRenderer>();
            }
            return mHPImage_CanvasRenderer;
        }
    }
    private Image mHPImage_Image;
    public Image ccHPImage_Image
    {
        get
        {
            if (mHPImage_Image == null)
            {
                mHPImage_Image = ccHPImage.GetComponent<Image>();
            }
            return mHPImage_Image;
        }
    }

    private GameObject mHP;
    public GameObject ccHP
    {
        get
        {
            if (!mHP)
            {
                mHP = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "HP");
            }
            return mHP;
        }
    }
    private Transform mHPTransform;
    public Transform ccHPTransform
    {
        get
        {
            if (!mHPTransform)
            {
                mHPTransform = ccHP.transform;
            }
            return mHPTransform;
        }
    }
    private RectTransform mHP_RectTransform;
    public RectTransform ccHP_RectTransform
    {
        get
        {
            if (mHP_RectTransform == null)
            {
                mHP_RectTransform = ccHP.GetComponent<RectTransform>();
            }
            return mHP_RectTransform;
        }
    }
    private CanvasRenderer mHP_CanvasRenderer;
    public CanvasRenderer ccHP_CanvasRenderer
    {
        get
        {
            if (mHP_CanvasRenderer == null)
            {
                mHP_CanvasRenderer = ccHP.GetComponent<CanvasRenderer>();
            }
            return mHP_CanvasRenderer;
        }
    }
    private Text mHP_Text;
    public Text ccHP_Text
    {
        get
        {
            if (mHP_Text == null)
            {
                mHP_Text = ccHP.GetComponent<Text>();
            }
            return mHP_Text;
        }
    }



    /// <summary>
    /// The component is added at runtime rather than stored in the prefab. If the instance is
    /// active, Awake runs inside AddComponent and has already hidden the bar when Create returns.
    /// </summary>
    public static GameSceneBloodGroove Create(Transform parent)
    {
        GameObject prefab = YHUtils.Instantiate("UI/Prefabs/GameScene/GameSceneBloodGroove", parent);
        return prefab.AddComponent<GameSceneBloodGroove>();
    }

    /// <summary>
    /// The caller must assign this field; while it is null, Update skips all work and the bar keeps
    /// its last display.
    /// </summary>
    public Motorcycle player;

    /// <summary>
    /// Starting at -1 forces the first frame with a player to refresh the display for any
    /// non-negative HP, including 0.
    /// </summary>
    private int mLastHP = -1;

    private void Awake()
    {
        // The bar starts invisible and stays so until Show fades it in.
        ccGameSceneBloodGroove_CanvasGroup.alpha = 0f;
    }

    private void Update()
    {
        // The refresh and the punch happen only on frames where HP changed, not every frame.
        if (player && player.HP != mLastHP)
        {
            mLastHP = player.HP;
            ccHP_Text.text = mLastHP + "";
            // The cast happens before the division so the ratio is fractional. For example, 30 HP
            // of 120 max gives 0.25, where integer division would give 0 and empty the bar.
            ccHPImage_Image.fillAmount = (float)mLastHP / player.attribute.maxHP;
            // Passing true completes the running punch, which returns rootNode to its resting
            // position. The new punch then starts from the true origin, so rapid hits do not
            // accumulate an offset.
            ccrootNodeTransform.DOKill(true);
            // The punch moves 12 units up over 1 second with vibrato 10 and elasticity 1.
            // SetUpdate(true) makes it play even while the time scale is 0.
            ccrootNodeTransform.DOPunchPosition(new Vector3(0f, 12f, 0f), 1f, 10, 1f, false).SetUpdate(true);
        }
    }

    public void Show()
    {
        // Passing false stops a running fade where it is, so the new 0.15-second linear fade
        // starts from the current alpha instead of jumping.
        ccGameSceneBloodGroove_CanvasGroup.DOKill(false);
        ccGameSceneBloodGroove_CanvasGroup.DOFade(1f, 0.15f).SetEase(Ease.Linear).SetUpdate(true);
    }

    public void Hide()
    {
        // Hide mirrors Show and fades to 0 over the same duration. It only changes alpha, so
        // Update keeps tracking HP while the bar is hidden.
        ccGameSceneBloodGroove_CanvasGroup.DOKill(false);
        ccGameSceneBloodGroove_CanvasGroup.DOFade(0f, 0.15f).SetEase(Ease.Linear).SetUpdate(true);
    }
}
