/*
 * Runs the round loop. A timer fills the growth bar over roundSeconds; at one half and three
 * quarters it shows warning and danger hints and bar colours. When the bar is full, the player
 * grows, the spawner's maxSize rises and the octopus speeds up, until size reaches winCondition
 * unless endless mode is on. Start calls ResetGame, which sets ready. StartGame needs ready.
 * EndGame and WinGame stop play and schedule ResetGame with Invoke after 8 or 10 seconds.
 */
using TMPro;
using UnityEngine;
using Arugula.Audio;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public ProgressBar growthBar;
    public TextMeshProUGUI sizeCounter;
    public float roundSeconds = 10f;
    public int winCondition = 20;

    public Color neutralProgressColor;
    public Color warningProgressColor;
    public Color dangerProgressColor;

    public GameObject startTitle;
    public GameObject endMessage;
    public GameObject winMessage;
    public GameObject endlessMessage;
    public PlayerState player;
    private HintDisplay playerHint;


    public OctopusBehavior octopus;

    private Vector3 punchAmount = Vector3.one * 0.4f;
    private bool endless;

    [PhonicSound]
    public string winSound;

    public bool IsPlaying { get; private set; }
    private float currentSeconds;

    private const float warningThreshold = 0.5f;
    private const float dangerThreshold = 0.75f;

    private bool ready;
    private PlayerController controller;

    private bool flagWarning;
    private bool flagDanger;

    private void Start()
    {
        // Instance is only assigned here, so it is null for any caller that runs before this
        // Start.
        Instance = this;
        // PlayerController must be on the same GameObject as this component.
        controller = GetComponent<PlayerController>();
        playerHint = player.hints;
        ResetGame();
    }

    private void Update()
    {
        if (IsPlaying)
        {
            currentSeconds += Time.deltaTime;
            // This is the fill fraction. With roundSeconds 10, six seconds gives 0.6, which is in
            // the warning band.
            growthBar.currentValue = currentSeconds / roundSeconds;

            // The flags make each hint and bar colour change happen once per round. They are
            // cleared when the round ends and when the game resets.
            if (growthBar.currentValue >= warningThreshold && growthBar.currentValue <= dangerThreshold)
            {
                if (!flagWarning)
                {
                    flagWarning = true;
                    playerHint.SetHint(HintDisplay.HintState.Warning, true);
                    growthBar.SetBarColor(warningProgressColor);
                }
            }
            else if (growthBar.currentValue >= dangerThreshold && !flagDanger)
            {
                flagDanger = true;
                playerHint.SetHint(HintDisplay.HintState.Danger, true);
                growthBar.SetBarColor(dangerProgressColor);
            }

            if (currentSeconds >= roundSeconds)
            {
                flagWarning = false;
                flagDanger = false;
                NextGrowthIteration();
            }
        }
    }

    public void StartGame()
    {
        // ready is cleared here and only set again by ResetGame, so Start presses during the delay
        // after a loss or win are ignored.
        if (ready && !IsPlaying)
        {
            IsPlaying = true;
            ready = false;
            startTitle.SetActive(false);
            growthBar.gameObject.SetActive(true);
            growthBar.SetBarColor(neutralProgressColor);
            ItemSpawner.Instance.InitialDrop();
            playerHint.SetHint(HintDisplay.HintState.Nekkid, false);
        }
    }

    public void EndGame()
    {
        IsPlaying = false;
        playerHint.HideHint();
        ItemSpawner.Instance.Reset();
        controller.Stop();
        octopus.Stop();
        growthBar.gameObject.SetActive(false);
        endMessage.SetActive(true);
        iTween.PunchScale(endMessage, punchAmount, .5f);
        // Invoke finds the method by its name string, so renaming ResetGame stops the reset
        // without any compile error.
        Invoke("ResetGame", 8f);
    }

    private void WinGame()
    {
        IsPlaying = false;
        playerHint.SetHint(HintDisplay.HintState.JustRight, false);
        controller.Stop();
        octopus.Retreat();
        Phonic.Play(winSound);
        winMessage.SetActive(true);
        iTween.PunchScale(winMessage, punchAmount, .5f);
        Invoke("ResetGame", 10f);
    }

    private void ResetGame()
    {
        playerHint.HideHint();
        growthBar.gameObject.SetActive(false);
        currentSeconds = 0f;
        flagWarning = false;
        flagDanger = false;
        startTitle.SetActive(true);
        iTween.PunchScale(startTitle, punchAmount, .5f);
        endMessage.SetActive(false);
        winMessage.SetActive(false);
        player.transform.position = Vector3.zero;
        player.Reset();
        sizeCounter.text = player.PlayerSize.ToString();
        octopus.Reset();
        ItemSpawner.Instance.Reset();
        ready = true;
    }

    private void NextGrowthIteration()
    {
        playerHint.SetHint(HintDisplay.HintState.Nekkid, false);
        player.Grow();
        sizeCounter.text = player.PlayerSize.ToString();
        // Endless mode skips the win check, so growth and difficulty keep rising.
        if (!endless && player.PlayerSize >= winCondition)
        {
            WinGame();
            return;
        }
        player.ToggleShell(false);
        currentSeconds = 0f;
        growthBar.currentValue = 0;
        growthBar.SetBarColor(neutralProgressColor);
        // Integer Random.Range excludes its upper bound, so raising maxSize from 3 to 4 widens
        // shell sizes from 1–2 to 1–3.
        ItemSpawner.Instance.maxSize++;
        // The increase compounds: after ten rounds the speed is about 1.22 times the base.
        // OctopusBehavior.Reset restores the base speed.
        octopus.moveSpeed *= 1.02f;
    }

    public void ToggleEndlessMode()
    {
        // The mode can only be changed between rounds.
        if (!IsPlaying)
        {
            endless = !endless;
            endlessMessage.SetActive(endless);
        }
    }

    public Vector3 GetPlayerPosition()
    {
        return controller.playerRB.position;
    }
}
