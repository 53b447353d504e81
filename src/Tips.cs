/*
 * Shows a short text toast on the root canvas through the static Show method, keeping at most one
 * live instance in a static field. The properties look up components on this object, and on a
 * child named "Text", the first time they are read and reuse them after that. Show creates the
 * prefab if no instance is alive. It then fades it in, sets the text, sizes the background to fit
 * and queues a fade-out that destroys it. OnDestroy clears the static field, so the next Show
 * builds a new toast. Every tween uses SetUpdate(true), so it keeps running when Time.timeScale is
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Tips : MonoBehaviour
{
    private GameObject mTips;
    public GameObject ccTips
    {
        get
        {
            // Unity's overloaded bool test also counts a destroyed object as missing, so the cache
            // refills instead of holding a dead reference.
            if (!mTips)
            {
                mTips = gameObject;
            }
            return mTips;
        }
    }
    private Transform mTipsTransform;
    public Transform ccTipsTransform
    {
        get
        {
            if (!mTipsTransform)
            {
                mTipsTransform = ccTips.transform;
            }
            return mTipsTransform;
        }
    }
    private RectTransform mTips_RectTransform;
    public RectTransform ccTips_RectTransform
    {
        get
        {
            if (mTips_RectTransform == null)
            {
                mTips_RectTransform = ccTips.GetComponent<RectTransform>();
            }
            return mTips_RectTransform;
        }
    }
    private CanvasRenderer mTips_CanvasRenderer;
    public CanvasRenderer ccTips_CanvasRenderer
    {
        get
        {
            if (mTips_CanvasRenderer == null)
            {
                mTips_CanvasRenderer = ccTips.GetComponent<CanvasRenderer>();
            }
            return mTips_CanvasRenderer;
        }
    }
    private Image mTips_Image;
    public Image ccTips_Image
    {
        get
        {
            if (mTips_Image == null)
            {
                mTips_Image = ccTips.GetComponent<Image>();
            }
            return mTips_Image;
        }
    }
    private CanvasGroup mTips_CanvasGroup;
    public CanvasGroup ccTips_CanvasGroup
    {
        get
        {
            if (mTips_CanvasGroup == null)
            {
                mTips_CanvasGroup = ccTips.GetComponent<CanvasGroup>();
            }
            return mTips_CanvasGroup;
        }
    }
    private Canvas mTips_Canvas;
    public Canvas ccTips_Canvas
    {
        get
        {
            if (mTips_Canvas == null)
            {
                mTips_Canvas = ccTips.GetComponent<Canvas>();
            }
            return mTips_Canvas;
        }
    }
    private GameObject mText;
    public GameObject ccText
    {
        get
        {
            if (!mText)
            {
                // Searches every child, at any depth, for a GameObject named "Text".
                mText = YHUtils.FindGameObjectByNameInAllChildren(gameObject, "Text");
            }
            return mText;
        }
    }
    private Transform mTextTransform;
    public Transform ccTextTransform
    {
        get
        {
            if (!mTextTransform)
            {
                mTextTransform = ccText.transform;
            }
            return mTextTransform;
        }
    }
    private RectTransform mText_RectTransform;
    public RectTransform ccText_RectTransform
    {
        get
        {
            if (mText_RectTransform == null)
            {
                mText_RectTransform = ccText.GetComponent<RectTransform>();
            }
            return mText_RectTransform;
        }
    }
    private CanvasRenderer mText_CanvasRenderer;
    public CanvasRenderer ccText_CanvasRenderer
    {
        get
        {
            if (mText_CanvasRenderer == null)
            {
                mText_CanvasRenderer = ccText.GetComponent<CanvasRenderer>();
            }
            return mText_CanvasRenderer;
        }
    }
    private Text mText_Text;
    public Text ccText_Text
    {
        get
        {
            if (mText_Text == null)
            {
                mText_Text = ccText.GetComponent<Text>();
            }
            return mText_Text;
        }
    }
    private Shadow mText_Shadow;
    public Shadow ccText_Shadow
    {
        get
        {
            if (mText_Shadow == null)
            {
                mText_Shadow = ccText.GetComponent<Shadow>();
            }
            return mText_Shadow;
        }
    }

    /// <summary>
    /// The one live toast; Show reuses it while it exists.
    /// </summary>
    private static Tips sLastTips = null;
    public static void Show(string text, float posY = 500, int fontSize = 32, float duration = 2)
    {
        if (!sLastTips)
        {
            sLastTips = YHUtils.Instantiate("UI/Prefabs/tips", YHUtils.RootCanvas.transform).AddComponent<Tips>();
            sLastTips.ccTips_CanvasGroup.alpha = 0;
            // The toast starts 128 units right of center at posY and slides to x = 0 with an
            // OutBack overshoot. posY only takes effect here, so a reused toast stays where it
            // first appeared.
            sLastTips.transform.localPosition = new Vector2(128, posY);
            sLastTips.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
        }
        // Kills every tween on the CanvasGroup, including the pending fade-out and its destroy
        // callback from an earlier call, so a new message restarts the timer instead of vanishing
        // early.
        sLastTips.ccTips_CanvasGroup.DOKill();
        sLastTips.ccTips_CanvasGroup.DOFade(1, 0.15f).SetUpdate(true);
        sLastTips.ccText_Text.fontSize = fontSize;
        sLastTips.ccText_Text.text = text;
        // The font size and text must be set first, because preferredWidth is measured from them.
        // For example, a preferred width of 200 gives a 264 by 64 background.
        sLastTips.ccTips_RectTransform.sizeDelta = new Vector2(sLastTips.ccText_Text.preferredWidth + 64, 64);
        // The delay starts when Show is called, alongside the 0.15 s fade-in, so the toast stays
        // about duration + 0.3 seconds.
        sLastTips.ccTips_CanvasGroup.DOFade(0, 0.3f).SetDelay(duration).SetUpdate(true)
            .OnComplete(() =>
            {
                Destroy(sLastTips.gameObject);
            });
    }
    private void OnDestroy()
    {
        // Without this, Show would keep using a destroyed instance and never create a new one.
        sLastTips = null;
    }
}
