/*
 * Plays a timed splash sequence on a UI canvas. It picks which logos are visible from the running
 * channel and appTag, tweens a logo group in with DOTween, can then show a health-tips text, and
 * finally hands control back through a callback. Every child object and component it touches comes
 * from a lazily cached property that finds a child by name under this GameObject and then reads
 * components from that child. Show is the only method with behaviour: it reads channel, appTag and
 * myselfChannel from GameApplication.Instance, and its callback runs at once, after about two
 * seconds, or after about four seconds depending on those values.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ALVOFEN;

public class SplashNode : MonoBehaviour
{
    /// <summary>
    /// Each looked-up object below has a GameObject field plus cached component fields. All start
    /// null and are filled on the first read of the matching cc property, so nothing is resolved
    /// until something asks for it.
    /// </summary>
    private GameObject mSplashNode;
    private Transform mSplashNodeTransform;
    /// <summary>
    /// Holds the same Transform as mSplashNodeTransform, reached through
    /// GetComponent&lt;Transform&gt; instead of the transform property; the other objects repeat
    /// this pair.
    /// </summary>
    private Transform mSplashNode_Transform;
    private SplashNode mSplashNode_SplashNode;
    private GameObject mCamera;
    private Transform mCameraTransform;
    private Transform mCamera_Transform;
    private Camera mCamera_Camera;
    private GameObject mCanvas;
    private Transform mCanvasTransform;
    private RectTransform mCanvas_RectTransform;
    private Canvas mCanvas_Canvas;
    private CanvasScaler mCanvas_CanvasScaler;
    private GameObject mlogoNode;
    private Transform mlogoNodeTransform;
    private RectTransform mlogoNode_RectTransform;
    private CanvasGroup mlogoNode_CanvasGroup;
    private GameObject mvispoLogo;
    private Transform mvispoLogoTransform;
    private RectTransform mvispoLogo_RectTransform;
    private CanvasRenderer mvispoLogo_CanvasRenderer;
    private Image mvispoLogo_Image;
    private GameObject mohayooLogo;
    private Transform mohayooLogoTransform;
    private RectTransform mohayooLogo_RectTransform;
    private CanvasRenderer mohayooLogo_CanvasRenderer;
    private Image mohayooLogo_Image;
    private GameObject maldatiaLogo;
    private Transform maldatiaLogoTransform;
    private RectTransform maldatiaLogo_RectTransform;
    private CanvasRenderer maldatiaLogo_CanvasRenderer;
    private Image maldatiaLogo_Image;
    private GameObject mtaptapLogo;
    private Transform mtaptapLogoTransform;
    private RectTransform mtaptapLogo_RectTransform;
    private CanvasRenderer mtaptapLogo_CanvasRenderer;
    private Image mtaptapLogo_Image;
    private GameObject mhealthTips;
    private Transform mhealthTipsTransform;
    private RectTransform mhealthTips_RectTransform;
    private CanvasRenderer mhealthTips_CanvasRenderer;
    private Text mhealthTips_Text;

    /// <summary>
    /// Returns the GameObject this component sits on; the cache adds nothing beyond the gameObject
    /// property it copies.
    /// </summary>
    public GameObject ccSplashNode
    {
        get
        {
            // The implicit bool of UnityEngine.Object is false for null and for destroyed objects,
            // so here and in the other bool checks a destroyed cached object is looked up again on
            // the next read.
            if (!mSplashNode)
                mSplashNode = gameObject;
            return mSplashNode;
        }
    }

    public Transform ccSplashNodeTransform
    {
        get
        {
            if (!mSplashNodeTransform)
                mSplashNodeTransform = ccSplashNode.transform;
            return mSplashNodeTransform;
        }
    }

    public Transform ccSplashNode_Transform
    {
        get
        {
            // Unity's overloaded == also treats a destroyed component as null, so this check
            // refreshes the cache the same way the bool checks do. A component that is absent is
            // queried again on every read, because nothing non-null gets stored.
            if (mSplashNode_Transform == null)
                mSplashNode_Transform = ccSplashNode.GetComponent<Transform>();
            return mSplashNode_Transform;
        }
    }

    /// <summary>
    /// GetComponent&lt;SplashNode&gt; returns the first SplashNode on this GameObject, which is
    /// this instance unless more than one is attached.
    /// </summary>
    public SplashNode ccSplashNode_SplashNode
    {
        get
        {
            if (mSplashNode_SplashNode == null)
                mSplashNode_SplashNode = ccSplashNode.GetComponent<SplashNode>();
            return mSplashNode_SplashNode;
        }
    }

    public GameObject ccCamera
    {
        get
        {
            if (!mCamera)
                mCamera = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Camera");
            return mCamera;
        }
    }

    public Transform ccCameraTransform
    {
        get
        {
            if (!mCameraTransform)
                mCameraTransform = ccCamera.transform;
            return mCameraTransform;
        }
    }

    public Transform ccCamera_Transform
    {
        get
        {
            if (mCamera_Transform == null)
                mCamera_Transform = ccCamera.GetComponent<Transform>();
            return mCamera_Transform;
        }
    }

    public Camera ccCamera_Camera
    {
        get
        {
            if (mCamera_Camera == null)
                mCamera_Camera = ccCamera.GetComponent<Camera>();
            return mCamera_Camera;
        }
    }

    public GameObject ccCanvas
    {
        get
        {
            if (!mCanvas)
                mCanvas = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Canvas");
            return mCanvas;
        }
    }

    public Transform ccCanvasTransform
    {
        get
        {
            if (!mCanvasTransform)
                mCanvasTransform = ccCanvas.transform;
            return mCanvasTransform;
        }
    }

    public RectTransform ccCanvas_RectTransform
    {
        get
        {
            if (mCanvas_RectTransform == null)
                mCanvas_RectTransform = ccCanvas.GetComponent<RectTransform>();
            return mCanvas_RectTransform;
        }
    }

    public Canvas ccCanvas_Canvas
    {
        get
        {
            if (mCanvas_Canvas == null)
                mCanvas_Canvas = ccCanvas.GetComponent<Canvas>();
            return mCanvas_Canvas;
        }
    }

    public CanvasScaler ccCanvas_CanvasScaler
    {
        get
        {
            if (mCanvas_CanvasScaler == null)
                mCanvas_CanvasScaler = ccCanvas.GetComponent<CanvasScaler>();
            return mCanvas_CanvasScaler;
        }
    }

    public GameObject cclogoNode
    {
        get
        {
            if (!mlogoNode)
                mlogoNode = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "logoNode");
            return mlogoNode;
        }
    }

    public Transform cclogoNodeTransform
    {
        get
        {
            if (!mlogoNodeTransform)
                mlogoNodeTransform = cclogoNode.transform;
            return mlogoNodeTransform;
        }
    }

    public RectTransform cclogoNode_RectTransform
    {
        get
        {
            if (mlogoNode_RectTransform == null)
                mlogoNode_RectTransform = cclogoNode.GetComponent<RectTransform>();
            return mlogoNode_RectTransform;
        }
    }

    /// <summary>
    /// Show drives this alpha for both the fade-in and the fade-out, so the logoNode child must
    /// carry a CanvasGroup.
    /// </summary>
    public CanvasGroup cclogoNode_CanvasGroup
    {
        get
        {
            if (mlogoNode_CanvasGroup == null)
                mlogoNode_CanvasGroup = cclogoNode.GetComponent<CanvasGroup>();
            return mlogoNode_CanvasGroup;
        }
    }

    public GameObject ccvispoLogo
    {
        get
        {
            // The child is looked up by the name fenradexLogo, not by the field name. A renamed
            // prefab child must match this string.
            if (!mvispoLogo)
                mvispoLogo = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "fenradexLogo");
            return mvispoLogo;
        }
    }

    public Transform ccvispoLogoTransform
    {
        get
        {
            if (!mvispoLogoTransform)
                mvispoLogoTransform = ccvispoLogo.transform;
            return mvispoLogoTransform;
        }
    }

    public RectTransform ccvispoLogo_RectTransform
    {
        get
        {
            if (mvispoLogo_RectTransform == null)
                mvispoLogo_RectTransform = ccvispoLogo.GetComponent<RectTransform>();
            return mvispoLogo_RectTransform;
        }
    }

    public CanvasRenderer ccvispoLogo_CanvasRenderer
    {
        get
        {
            if (mvispoLogo_CanvasRenderer == null)
                mvispoLogo_CanvasRenderer = ccvispoLogo.GetComponent<CanvasRenderer>();
            return mvispoLogo_CanvasRenderer;
        }
    }

    public Image ccvispoLogo_Image
    {
        get
        {
            if (mvispoLogo_Image == null)
                mvispoLogo_Image = ccvispoLogo.GetComponent<Image>();
            return mvispoLogo_Image;
        }
    }

    /// <summary>
    /// Show deactivates this logo on every channel outside the two jrtt channels and never
    /// activates it.
    /// </summary>
    public GameObject ccohayooLogo
    {
        get
        {
            if (!mohayooLogo)
                mohayooLogo = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "ohayooLogo");
            return mohayooLogo;
        }
    }

    public Transform ccohayooLogoTransform
    {
        get
        {
            if (!mohayooLogoTransform)
                mohayooLogoTransform = ccohayooLogo.transform;
            return mohayooLogoTransform;
        }
    }

    public RectTransform ccohayooLogo_RectTransform
    {
        get
        {
            if (mohayooLogo_RectTransform == null)
                mohayooLogo_RectTransform = ccohayooLogo.GetComponent<RectTransform>();
            return mohayooLogo_RectTransform;
        }
    }

    public CanvasRenderer ccohayooLogo_CanvasRenderer
    {
        get
        {
            if (mohayooLogo_CanvasRenderer == null)
                mohayooLogo_CanvasRenderer = ccohayooLogo.GetComponent<CanvasRenderer>();
            return mohayooLogo_CanvasRenderer;
        }
    }

    public Image ccohayooLogo_Image
    {
        get
        {
            if (mohayooLogo_Image == null)
                mohayooLogo_Image = ccohayooLogo.GetComponent<Image>();
            return mohayooLogo_Image;
        }
    }

    /// <summary>
    /// Show never changes this logo's active state. Outside the jrtt channels, when neither the
    /// middleeast channel nor the taptap appTag applies, it only moves the logo through its
    /// RectTransform.
    /// </summary>
    public GameObject ccaldatiaLogo
    {
        get
        {
            if (!maldatiaLogo)
                maldatiaLogo = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "aldatiaLogo");
            return maldatiaLogo;
        }
    }

    public Transform ccaldatiaLogoTransform
    {
        get
        {
            if (!maldatiaLogoTransform)
                maldatiaLogoTransform = ccaldatiaLogo.transform;
            return maldatiaLogoTransform;
        }
    }

    public RectTransform ccaldatiaLogo_RectTransform
    {
        get
        {
            if (maldatiaLogo_RectTransform == null)
                maldatiaLogo_RectTransform = ccaldatiaLogo.GetComponent<RectTransform>();
            return maldatiaLogo_RectTransform;
        }
    }

    public CanvasRenderer ccaldatiaLogo_CanvasRenderer
    {
        get
        {
            if (maldatiaLogo_CanvasRenderer == null)
                maldatiaLogo_CanvasRenderer = ccaldatiaLogo.GetComponent<CanvasRenderer>();
            return maldatiaLogo_CanvasRenderer;
        }
    }

    public Image ccaldatiaLogo_Image
    {
        get
        {
            if (maldatiaLogo_Image == null)
                maldatiaLogo_Image = ccaldatiaLogo.GetComponent<Image>();
            return maldatiaLogo_Image;
        }
    }

    /// <summary>
    /// Show activates this logo only when the appTag equals taptap and the channel is neither
    /// middleeast nor a jrtt channel; in every other case past the early return it ends hidden.
    /// </summary>
    public GameObject cctaptapLogo
    {
        get
        {
            if (!mtaptapLogo)
                mtaptapLogo = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "taptapLogo");
            return mtaptapLogo;
        }
    }

    public Transform cctaptapLogoTransform
    {
        get
        {
            if (!mtaptapLogoTransform)
                mtaptapLogoTransform = cctaptapLogo.transform;
            return mtaptapLogoTransform;
        }
    }

    public RectTransform cctaptapLogo_RectTransform
    {
        get
        {
            if (mtaptapLogo_RectTransform == null)
                mtaptapLogo_RectTransform = cctaptapLogo.GetComponent<RectTransform>();
            return mtaptapLogo_RectTransform;
        }
    }

    public CanvasRenderer cctaptapLogo_CanvasRenderer
    {
        get
        {
            if (mtaptapLogo_CanvasRenderer == null)
                mtaptapLogo_CanvasRenderer = cctaptapLogo.GetComponent<CanvasRenderer>();
            return mtaptapLogo_CanvasRenderer;
        }
    }

    public Image cctaptapLogo_Image
    {
        get
        {
            if (mtaptapLogo_Image == null)
                mtaptapLogo_Image = cctaptapLogo.GetComponent<Image>();
            return mtaptapLogo_Image;
        }
    }

    /// <summary>
    /// The health tips are faded only on the long path of Show, after the logo group fades out.
    /// </summary>
    public GameObject cchealthTips
    {
        get
        {
            if (!mhealthTips)
                mhealthTips = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "healthTips");
            return mhealthTips;
        }
    }

    public Transform cchealthTipsTransform
    {
        get
        {
            if (!mhealthTipsTransform)
                mhealthTipsTransform = cchealthTips.transform;
            return mhealthTipsTransform;
        }
    }

    public RectTransform cchealthTips_RectTransform
    {
        get
        {
            if (mhealthTips_RectTransform == null)
                mhealthTips_RectTransform = cchealthTips.GetComponent<RectTransform>();
            return mhealthTips_RectTransform;
        }
    }

    public CanvasRenderer cchealthTips_CanvasRenderer
    {
        get
        {
            if (mhealthTips_CanvasRenderer == null)
                mhealthTips_CanvasRenderer = cchealthTips.GetComponent<CanvasRenderer>();
            return mhealthTips_CanvasRenderer;
        }
    }

    /// <summary>
    /// Show fades this Text's colour alpha directly, so the text needs no CanvasGroup of its own.
    /// </summary>
    public Text cchealthTips_Text
    {
        get
        {
            if (mhealthTips_Text == null)
                mhealthTips_Text = cchealthTips.GetComponent<Text>();
            return mhealthTips_Text;
        }
    }

    /// <summary>
    /// Precondition: callback must not be null, because every path of Show invokes it, directly or
    /// from a tween callback, and invoking a null delegate throws NullReferenceException. Show does
    /// not stop the tweens it starts, so a second call while a sequence runs adds a second set of
    /// tweens on the same targets.
    /// </summary>
    public void Show(System.Action callback)
    {
        // The channel is read once and later checks use this local. appTag and myselfChannel are
        // read from GameApplication.Instance each time, including inside the delayed callback.
        YHApplication.Channel channel = GameApplication.Instance.channel;
        // On the csj channel or the 1001-melralor appTag the callback runs synchronously before
        // Show returns, and no logo state or tween is changed.
        if (channel == YHApplication.Channel.android_csj
            || GameApplication.Instance.appTag == "1001-melralor")
        {
            callback();
            return;
        }

        // ohayoo is true only for the android and ios jrtt channels. It skips the logo selection
        // block and later forces the long path with the health tips.
        bool ohayoo = channel == YHApplication.Channel.android_jrtt
            || channel == YHApplication.Channel.ios_jrtt;

        // Both logos are hidden before any branch runs. On ohayoo channels only the ohayoo and
        // aldatia logos keep whatever active state the prefab gives them.
        ccvispoLogo.SetActive(false);
        cctaptapLogo.SetActive(false);

        if (!ohayoo)
        {
            // Outside ohayoo channels the ohayoo logo is always hidden, so at most one of the
            // fenradex, taptap or aldatia logos is activated. The middleeast channel check runs
            // before the appTag check, so it wins when both apply.
            ccohayooLogo.SetActive(false);
            if (channel == YHApplication.Channel.android_middleeast)
                ccvispoLogo.SetActive(true);
            else if (GameApplication.Instance.appTag == "taptap")
                cctaptapLogo.SetActive(true);
            else
                ccaldatiaLogo_RectTransform.anchoredPosition = Vector2.zero;
        }

        // Scales the logo group toward 1.06 over 3 seconds with no delay. This tween is
        // independent of the fades and is still running when the callback fires on the two-second
        // path.
        cclogoNodeTransform.DOScale(1.06f, 3f);
        // The fade toward full alpha starts after 0.3 seconds and lasts 0.3 seconds, so the group
        // reaches alpha 1 about 0.6 seconds after the call.
        cclogoNode_CanvasGroup.DOFade(1f, 0.3f).SetDelay(0.3f);
        // A zero-duration fade to the alpha already reached acts as a 2-second timer. With
        // SetDelay(2f) its OnComplete runs about 2 seconds after Show, well after the fade-in ends
        // at 0.6 seconds, so the two tweens on the same alpha never overlap.
        cclogoNode_CanvasGroup.DOFade(1f, 0f).SetDelay(2f).OnComplete(() =>
        {
            // myselfChannel is checked inside the timer, so its value at about 2 seconds decides
            // the path. Either flag being true takes the long path.
            if (ohayoo || GameApplication.Instance.myselfChannel)
            {
                // Fades the logo group out over 0.3 seconds, from about 2.0 to 2.3 seconds after
                // Show.
                cclogoNode_CanvasGroup.DOFade(0f, 0.3f);
                // The tips fade in from about 2.3 to 2.6 seconds, starting just as the logo
                // fade-out ends, so the two fades do not run at the same time.
                cchealthTips_Text.DOFade(1f, 0.3f).SetDelay(0.3f);
                // A second zero-duration timer on the same Text is created at the 2.0-second mark
                // and completes 2 seconds later, about 4 seconds after Show. It starts counting
                // when the logo fade-out starts, not when the tips finish fading in.
                cchealthTips_Text.DOFade(1f, 0f).SetDelay(2f).OnComplete(() =>
                {
                    // Long path: the callback runs about 4 seconds after Show, and the tips text
                    // stays at full alpha because nothing fades it out.
                    callback();
                });
            }
            else
            {
                // Short path: the callback runs about 2 seconds after Show, with the logo group
                // still at full alpha and the tips never faded.
                callback();
            }
        });
    }
}
