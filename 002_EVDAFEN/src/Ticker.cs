/*
 * Runs a scrolling message strip that is sized to the camera width and pinned to the bottom of the
 * screen. Each message is a child object placed after the current last one. Every frame all
 * children move toward the reading start, and the leading message is moved to the back once it has
 * fully left the screen, so messages loop. For right-to-left cultures a sign of -1 mirrors both
 * the placement and the direction of movement. The children are looked up again on each call, so
 * the code keeps no list of them.
 */
using Quaravel.Core;
using Quaravel.Localisation;

using UnityEngine;

using EVDAFEN;

public class Ticker : MonoBehaviour
{
    public const float ScrollSpeed = 0.4f;

    private const float TextOffsetY = 0.065f;
    private const float TextMinDistance = 1.6f;
    private const float TweenTime = 0.3f;


    private tk2dSprite _tickerBG;
    private GoTween tween;
    private bool visible = true;

    void Awake()
    {
        _tickerBG = GetComponent<tk2dSprite>();
        // Example: a screen 6 world units wide gives 6 * 480 / 32 = 90, so the background's x
        // scale becomes 90 / 2 + 2 = 47.
        float ppu = MenuManager.Instance.Camera.WorldScreenSize.x * 480f / 32f;
        _tickerBG.scale = new Vector3((ppu / 2f) + 2f, _tickerBG.scale.y, _tickerBG.scale.z);
        transform.position = new Vector3(0f, MenuManager.Instance.Camera.WorldBottom.y, -1f);
    }

    public void Clear()
    {
        // DestroyImmediate removes the children at once, so an AddMessage in the same frame no
        // longer counts them when it picks a position.
        foreach (TickerMessage child in GetComponentsInChildren<TickerMessage>())
            DestroyImmediate(child.gameObject);
    }

    public int GetNumberOfMessages()
    {
        int num = 0;
        TickerMessage[] componentsInChildren = GetComponentsInChildren<TickerMessage>();
        if (componentsInChildren != null)
            num = componentsInChildren.Length;
        return num;
    }

    protected float GetNewMessagePosition()
    {
        // The default start is the screen edge the text scrolls in from, which is half the screen
        // width from the centre.
        float num = (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft ? -1 : 1) * MenuManager.Instance.Camera.WorldScreenSize.x / 2f;
        foreach (TickerMessage tickerMessage in GetComponentsInChildren<TickerMessage>())
        {
            // A message's far end plus the gap. Example: a message at x = 2 that is 3 wide gives 2
            // + 3 + 1.6 = 6.6.
            float num2 = tickerMessage.transform.localPosition.x + (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft ? -1 : 1) * (tickerMessage.GetComponent<Renderer>().bounds.size.x + TextMinDistance);
            // The farthest value wins, so a new message always lines up behind the last one.
            if (!LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft && num2 > num || LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft && num2 < num)
                num = num2;
        }
        return num;
    }

    public TickerMessage AddMessage(string message, Texture2D pImage = null)
    {
        GameObject gameObject = (GameObject)Instantiate(Resources.Load("Menu/TickerMessage", typeof(GameObject)));
        // The position is computed before the new object is parented, so the scan does not count
        // the message being added.
        float x = GetNewMessagePosition();
        gameObject.transform.parent = transform;
        // A z of -0.1 places the text in front of the background.
        gameObject.transform.localPosition = Vector3.right * x + Vector3.up * TextOffsetY + Vector3.back * 0.1f;
        gameObject.GetComponent<DynamicFont>().Text = message.RemoveEmojis();

        if (pImage != null)
            gameObject.GetComponentInChildren<MeshFilter>().GetComponent<Renderer>().material.mainTexture = pImage;
        else
            gameObject.GetComponentInChildren<MeshFilter>().gameObject.SetActive(false);

        return gameObject.GetComponent<TickerMessage>();
    }

    public void Show()
    {
        // The early return stops repeated calls from restarting the tween.
        if (visible)
            return;
        visible = true;
        // Any running tween is removed first, so two tweens never move the strip at the same time.
        if (tween != null)
            Go.removeTween(tween);
        tween = Go.to(transform, TweenTime, new GoTweenConfig().localPosition(new Vector3(0f, -1f, -1f)));
    }

    public void Hide()
    {
        if (!visible)
            return;
        visible = false;
        if (tween != null)
            Go.removeTween(tween);
        tween = Go.to(transform, TweenTime, new GoTweenConfig().localPosition(new Vector3(0f, -1.2f, -1f)));
    }

    private void Update()
    {
        TickerMessage tickerMessage1 = null;
        TickerMessage tickerMessage2 = null;
        foreach (TickerMessage componentsInChild in GetComponentsInChildren<TickerMessage>())
        {
            // At 60 frames per second each step is about 0.4 / 60, or 0.0067 units.
            componentsInChild.transform.localPosition += (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft ? -1 : 1) * Vector3.left * ScrollSpeed * Time.deltaTime;
            // tickerMessage1 ends up as the leading message, the one furthest along the scroll
            // direction.
            if (tickerMessage1 == null || (!LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft && componentsInChild.transform.localPosition.x < tickerMessage1.transform.localPosition.x) || (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft && componentsInChild.transform.localPosition.x > tickerMessage1.transform.localPosition.x))
                tickerMessage1 = componentsInChild;
            if (!(tickerMessage2 == null) && (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft || !(componentsInChild.transform.localPosition.x > tickerMessage2.transform.localPosition.x)) && (!LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft || !(componentsInChild.transform.localPosition.x < tickerMessage2.transform.localPosition.x))) 
                continue;
            tickerMessage2 = componentsInChild;
        }

        if (!(tickerMessage1 != null))
            return;
        // The leading message is moved behind the last one only when its far end has passed the
        // opposite screen edge.
        if ((!LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft && tickerMessage1.transform.localPosition.x + tickerMessage1.GetComponent<Renderer>().bounds.size.x < -MenuManager.Instance.Camera.WorldScreenSize.x / 2f || 
            (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft && tickerMessage1.transform.localPosition.x - tickerMessage1.GetComponent<Renderer>().bounds.size.x > MenuManager.Instance.Camera.WorldScreenSize.x / 2f)))
            tickerMessage1.transform.localPosition = Vector3.right * GetNewMessagePosition() + Vector3.up * TextOffsetY + Vector3.back * 0.1f;
    }
}
