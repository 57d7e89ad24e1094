// Stand-in for ROUNDS' UIHandler, CardChoiceVisuals, MainCam and MainMenuHandler: UI state only, nothing drawn.
using UnityEngine;

public class UIHandler : MonoBehaviour
{
    public static UIHandler instance;

    // What the join-game text shows now (null when hidden).
    public string joinGameText;

    private void Awake()
    {
        instance = this;
    }

    public void ShowJoinGameText(string text, Color color)
    {
        joinGameText = text;
    }

    public void HideJoinGameText()
    {
        joinGameText = null;
    }

    public void StopShowPicker()
    {
    }
}

public class CardChoiceVisuals : MonoBehaviour
{
    public static CardChoiceVisuals instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows nothing in this stub; ROUNDS' CardChoiceVisuals shows the card choices.
    /// </summary>
    public void Show(int pickerIndex = 0, bool animateIn = false)
    {
    }

    public void Hide()
    {
    }
}

public class MainCam : MonoBehaviour
{
    public static MainCam instance;
    public Camera cam;

    private void Awake()
    {
        instance = this;
        cam = GetComponent<Camera>();
    }
}

public class MainMenuHandler : MonoBehaviour
{
    public static MainMenuHandler instance;

    private void Awake()
    {
        instance = this;
    }

    // Closes the main menu: its object goes inactive.
    public void Close()
    {
        gameObject.SetActive(false);
    }
}
