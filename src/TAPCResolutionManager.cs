/*
 * Runs a resolution options panel. Start builds a list of screen modes, which can be limited to
 * 16:9. It then waits for TAFileUtils to load saved settings and applies either the saved mode or
 * the current screen mode. The up and down controls move m_selectedResolution, which indexes into
 * that list and is the state every method shares. AplyResolution reads the selected entry, sets
 * the screen and saves the choice. Update reacts when an arrow button becomes selected in the
 * EventSystem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using _jalbeRen.TACoreUtils.Core;
using _jalbeRen.TACoreUtils.FileUtils;

public class TAPCResolutionManager : PersistentSingleton<TAPCResolutionManager>
{
    /// <summary>
    /// When true, only modes whose height/width ratio is exactly 0.5625 (16:9) are kept. Otherwise
    /// every mode in Screen.resolutions is used.
    /// </summary>
    [SerializeField] private bool m_onlyWideScreenAspectRatio = true;
    /// <summary>
    /// OpenPanel stores the selection that was active before the panel opened, and ClosePanel
    /// restores it.
    /// </summary>
    private GameObject m_backButtonEventSystem;

    /// <summary>
    /// Filled once in Start. Its order follows Screen.resolutions, because the 16:9 filter keeps
    /// the original order.
    /// </summary>
    private Resolution[] supportedResolutions;
    /// <summary>
    /// Index into supportedResolutions. It stays at its previous value, which starts at 0, when no
    /// entry matches.
    /// </summary>
    private int m_selectedResolution;
    private int m_selectedResolutionWindowed;
    /// <summary>
    /// Gates Update. OpenPanel and the end of SelectButton set it true. ClosePanel and the start of
    /// SelectButton's delay set it false.
    /// </summary>
    private bool m_enableinput;
    /// <summary>
    /// In windowed mode the refresh controls do nothing, and Update copies the monitor's current
    /// refresh rate into the label.
    /// </summary>
    private bool m_windowed;

    private bool m_panelIsActive = false;


    [Header("Panel Change Resolution")]
    [SerializeField] private GameObject m_canvas;

    [Header("Buttons")]
    [SerializeField] private GameObject m_upResolution;
    /// <summary>
    /// The value button that receives focus again after a resolution arrow has been used.
    /// </summary>
    [SerializeField] private GameObject m_Resolution;
    [SerializeField] private GameObject m_downResolution;
    [SerializeField] private GameObject m_upRefresh;
    [SerializeField] private GameObject m_Refresh;
    [SerializeField] private GameObject m_downRefresh;

    [Header("Text Buttons")]
    [SerializeField] private TextMeshProUGUI m_ResolutionText;
    [SerializeField] private TextMeshProUGUI m_RefreshText;
    [SerializeField] private GameObject m_WindowedText;
    [SerializeField] private GameObject m_FullScreenText;

    private void Start()
    {
        if (m_onlyWideScreenAspectRatio)
        {
            supportedResolutions = GetSupportedResolutionsWideScreen;
        }
        else
        {
            supportedResolutions = GetSupportedResolutions;
        }
        
        StartCoroutine(GetSavedResolution());
    }

    private void Update()
    {
        if (!m_enableinput)
            return;

        // Arrow buttons act when they become selected. After one step, focus moves back to the
        // value button, and input stays off for the delay. Without this, each frame spent on an
        // arrow would step again.
        GameObject go = EventSystem.current.currentSelectedGameObject;
        if (go == m_upResolution)
        {
            UpResolutionText();
            StartCoroutine(SelectButton(m_Resolution));
        }
        else if (go == m_downResolution)
        {
            DownResolutionText();
            StartCoroutine(SelectButton(m_Resolution));
        }
        else if (go == m_upRefresh)
        {
            UpRefreshText();
            StartCoroutine(SelectButton(m_Refresh));
        }
        else if (go == m_downRefresh)
        {
            DownRefreshText();
            StartCoroutine(SelectButton(m_Refresh));
        }

        if (m_windowed)
        {
            m_RefreshText.text = Screen.currentResolution.refreshRate.ToString() + "Hz";
        }
    }

    /// <summary>
    /// Input stays disabled for 0.2 seconds before focus moves to the given button, which gives at
    /// most one step per arrow visit.
    /// </summary>
    IEnumerator SelectButton(GameObject select)
    {
        m_enableinput = false;

        yield return new WaitForSeconds(0.2f);

        EventSystem.current.SetSelectedGameObject(select);

        m_enableinput = true;
    }
    /// <summary>
    /// The first loop scans forward for the first entry that is wider or taller. The second loop
    /// then looks forward for the same size with the old refresh rate. For example, with the list
    /// [1280x720@60, 1280x720@144, 1920x1080@60, 1920x1080@144], starting at index 1 the first loop
    /// finds 2 and the second finds 3. If no larger entry exists, the index does not change.
    /// </summary>
    public void UpResolutionText()
    {
        int refreshRate = supportedResolutions[m_selectedResolution].refreshRate;

        for (int i = m_selectedResolution; i < supportedResolutions.Length; i++)
        {
            if (supportedResolutions[i].width > supportedResolutions[m_selectedResolution].width ||
                supportedResolutions[i].height > supportedResolutions[m_selectedResolution].height)
            {
                m_selectedResolution = i;
                // Pushing i past the end stops the loop at the first hit.
                i = supportedResolutions.Length;
            }
        }

        for (int i = m_selectedResolution; i < supportedResolutions.Length; i++)
        {
            if (supportedResolutions[m_selectedResolution].width == supportedResolutions[i].width &&
                supportedResolutions[m_selectedResolution].height == supportedResolutions[i].height &&
                refreshRate == supportedResolutions[i].refreshRate)
            {
                m_selectedResolution = i;
                i = supportedResolutions.Length;
            }
        }


        m_ResolutionText.text = supportedResolutions[m_selectedResolution].width.ToString() + "/" + supportedResolutions[m_selectedResolution].height.ToString();
        m_RefreshText.text = supportedResolutions[m_selectedResolution].refreshRate.ToString() + "Hz";
    }

    /// <summary>
    /// This mirrors UpResolutionText but scans backward. Using the list above, starting at index 2
    /// (1920x1080@60), the first loop lands on 1 (1280x720@144) and the second moves back to 0
    /// because its rate matches 60.
    /// </summary>
    public void DownResolutionText()
    {
        int refreshRate = supportedResolutions[m_selectedResolution].refreshRate;

        for (int i = m_selectedResolution; i >= 0; i--)
        {
            if (supportedResolutions[i].width < supportedResolutions[m_selectedResolution].width ||
                supportedResolutions[i].height < supportedResolutions[m_selectedResolution].height)
            {
                m_selectedResolution = i;
                // Setting i to 0 and then applying i-- ends the loop.
                i = 0;
            }
        }

        for (int i = m_selectedResolution; i >= 0; i--)
        {
            if (supportedResolutions[m_selectedResolution].width == supportedResolutions[i].width &&
                supportedResolutions[m_selectedResolution].height == supportedResolutions[i].height &&
                refreshRate == supportedResolutions[i].refreshRate)
            {
                m_selectedResolution = i;
                i = 0;
            }
        }


        m_ResolutionText.text = supportedResolutions[m_selectedResolution].width.ToString() + "/" + supportedResolutions[m_selectedResolution].height.ToString();
        m_RefreshText.text = supportedResolutions[m_selectedResolution].refreshRate.ToString() + "Hz";
    }

    /// <summary>
    /// Picks the first entry in list order with the same size and a higher refresh rate. With rates
    /// listed in ascending order, that is the next rate up. Nothing happens at the highest rate or
    /// when windowed.
    /// </summary>
    public void UpRefreshText()
    {
        if (m_windowed)
            return;
        
        Resolution r = new Resolution();
        // r keeps the starting entry so that every comparison is made against it.
        r = supportedResolutions[m_selectedResolution];
        for (int i = 0; i < supportedResolutions.Length; i++)
        {
            if (supportedResolutions[i].width == r.width &&
                supportedResolutions[i].height == r.height &&
                supportedResolutions[i].refreshRate > r.refreshRate)
            {
                m_selectedResolution = i;
                i = supportedResolutions.Length;
            }
        }

        m_ResolutionText.text = supportedResolutions[m_selectedResolution].width.ToString() + "/" + supportedResolutions[m_selectedResolution].height.ToString();
        m_RefreshText.text = supportedResolutions[m_selectedResolution].refreshRate.ToString() + "Hz";
    }

    /// <summary>
    /// Scans from the end of the list for the first entry with the same size and a lower rate. With
    /// ascending order, that is the next rate down.
    /// </summary>
    public void DownRefreshText()
    {
        if (m_windowed)
            return;

        Resolution r = new Resolution();
        r = supportedResolutions[m_selectedResolution];
        for (int i = supportedResolutions.Length-1; i >= 0; i--)
        {
            if (supportedResolutions[i].width == r.width &&
                supportedResolutions[i].height == r.height &&
                supportedResolutions[i].refreshRate < r.refreshRate)
            {
                m_selectedResolution = i;
                i = 0;
            }
        }

        m_ResolutionText.text = supportedResolutions[m_selectedResolution].width.ToString() + "/" + supportedResolutions[m_selectedResolution].height.ToString();
        m_RefreshText.text = supportedResolutions[m_selectedResolution].refreshRate.ToString() + "Hz";
    }

    /// <summary>
    /// Toggling the mode applies and saves it immediately through AplyResolution.
    /// </summary>
    public void SetWindowed()
    {
        m_windowed = !m_windowed;
        AplyResolution();
    }

    /// <summary>
    /// The windowed branch leaves the refresh label alone because Update keeps it current. Both
    /// branches save the selected entry's rate and the windowed flag.
    /// </summary>
    public void AplyResolution()
    {
        if(m_windowed)
        {
            // This call passes no refresh rate. Only the full-screen path applies the selected
            // rate.
            SetResolutionWindowed(supportedResolutions[m_selectedResolution].width, supportedResolutions[m_selectedResolution].height);
            m_ResolutionText.text = supportedResolutions[m_selectedResolution].width.ToString() + "/" + supportedResolutions[m_selectedResolution].height.ToString();
            m_WindowedText.SetActive(true);
            m_FullScreenText.SetActive(false);
        }
        else
        {
            SetResolutionFullScreen(supportedResolutions[m_selectedResolution].width, supportedResolutions[m_selectedResolution].height, supportedResolutions[m_selectedResolution].refreshRate);
            m_WindowedText.SetActive(false);
            m_FullScreenText.SetActive(true);

            m_ResolutionText.text = supportedResolutions[m_selectedResolution].width.ToString() + "/" + supportedResolutions[m_selectedResolution].height.ToString();
            m_RefreshText.text = supportedResolutions[m_selectedResolution].refreshRate.ToString() + "Hz";
        }

        SaveResolution(supportedResolutions[m_selectedResolution].width, supportedResolutions[m_selectedResolution].height, supportedResolutions[m_selectedResolution].refreshRate, m_windowed);
    }

    /// <summary>
    /// The labels show the saved values, or the current screen mode when width or height was never
    /// saved (0). They can differ from the selected entry until the first step.
    /// </summary>
    public void OpenPanel()
    {
        m_panelIsActive = true;
        m_enableinput = true;

        int width = TAFileUtils.Instance.GetInt("widthResolution", 0);
        int height = TAFileUtils.Instance.GetInt("heightResolution", 0);
        int refresh = TAFileUtils.Instance.GetInt("refreshResolution", 0);

        if(width == 0 || height == 0)
        {
            width = Screen.currentResolution.width;
            height = Screen.currentResolution.height;
            refresh = Screen.currentResolution.refreshRate;
        }
        
        m_ResolutionText.text = width.ToString() + "/" + height.ToString();
        m_RefreshText.text = refresh.ToString() + "Hz";

        m_canvas.SetActive(true);
        // This has to be read before SetSelectedGameObject replaces the selection.
        m_backButtonEventSystem = EventSystem.current.currentSelectedGameObject;
        EventSystem.current.SetSelectedGameObject(m_Resolution);
    }
    public void ClosePanel()
    {
        m_panelIsActive = false;
        m_enableinput = false;
        m_canvas.SetActive(false);
        EventSystem.current.SetSelectedGameObject(m_backButtonEventSystem);
    }

    public bool PanelIsActive()
    {
        return m_panelIsActive;
    }

    public void SetResolutionFullScreen(int width, int height, int refreshRate)
    {
        Screen.SetResolution(width, height, FullScreenMode.ExclusiveFullScreen, refreshRate);
    }
    public void SetResolutionWindowed(int width, int height)
    {
        Screen.SetResolution(width, height, false);
    }

    public Resolution[] GetSupportedResolutions
    {
        get
        {
            return Screen.resolutions;
        }
    }

    /// <summary>
    /// Works in two passes: the first counts the 16:9 modes and the second copies them in order.
    /// The while loop skips non-matching entries and cannot run past the end, because exactly
    /// lenght matches exist. 1920x1080 gives exactly 0.5625, while 1366x768 gives about 0.5622 and
    /// is dropped. Every access queries Screen.resolutions again.
    /// </summary>
    public Resolution[] GetSupportedResolutionsWideScreen
    {
        get
        {
            Resolution[] allResolutions = Screen.resolutions;
            int lenght = 0;
            foreach (Resolution resolution in allResolutions)
            {
                if (((float)resolution.height / (float)resolution.width) == 0.5625f)
                    lenght++;
            }

            Resolution[] resolutions = new Resolution[lenght];

            int h = 0;
            for (int i = 0; i < lenght; i++)
            {
                while (((float)allResolutions[h].height / (float)allResolutions[h].width) != 0.5625f)
                {
                    h++;
                }

                resolutions[i] = allResolutions[h];
                h++;
            }

            if (lenght == 0)
            {
                return new Resolution[]
                {
                    new Resolution
                    {
                        // With no 16:9 mode available, a single 1920x1080 at 60 Hz entry is
                        // returned so that index 0 stays valid.
                        width = 1920,
                       height = 1080,
                       refreshRate = 60,
                    }
                };
            }
            
            return resolutions;
        }
    }

    /// <summary>
    /// These keys are the ones read by GetSavedResolution and OpenPanel, and they are written
    /// before AppSettings.Save is called.
    /// </summary>
    private void SaveResolution(int width, int height, int refreshRate, bool windowed)
    {
        TAFileUtils.Instance.SetInt("widthResolution", width);
        TAFileUtils.Instance.SetInt("heightResolution", height);
        TAFileUtils.Instance.SetInt("refreshResolution", refreshRate);
        TAFileUtils.Instance.SetBool("windowedResolution", windowed);
        PRIBEVAN.AppSettings.Save();
    }

    /// <summary>
    /// Runs as a coroutine because TAFileUtils must report that it is loaded before any key is
    /// read. A width of 0 means nothing has been saved.
    /// </summary>
    private IEnumerator GetSavedResolution()
    {
        yield return new WaitUntil(() => TAFileUtils.Instance.IsLoaded());

        Resolution r = new Resolution();
        r.width = TAFileUtils.Instance.GetInt("widthResolution", 0);
        r.height = TAFileUtils.Instance.GetInt("heightResolution", 0);
        r.refreshRate = TAFileUtils.Instance.GetInt("refreshResolution", 0);
        // The windowed flag is loaded before either apply path runs, so the saved mode is used.
        m_windowed = TAFileUtils.Instance.GetBool("windowedResolution", false);

        if (r.width != 0)
        {
            bool check = false;
            for (int i = 0; i < supportedResolutions.Length; i++)
            {
                // There is no break, so the last exact match wins.
                if (supportedResolutions[i].width == r.width &&
                    supportedResolutions[i].height == r.height &&
                    supportedResolutions[i].refreshRate == r.refreshRate)
                {
                    m_selectedResolution = i;
                    check = true;
                }
            }

            if (check)
            {
                AplyResolution();
            }
            else
            {
                // When the saved mode is not in the list, for example because the 16:9 filter
                // removed it, the current screen mode is used instead.
                FindCurrentResolution();
            }
        }
        else
        {
            FindCurrentResolution();
        }
    }

    /// <summary>
    /// Selects the last entry that exactly matches Screen.currentResolution. This only ever sets
    /// windowed to true, never false, so a windowed flag that was already loaded stays. The method
    /// ends by applying, and therefore saving, the result.
    /// </summary>
    public void FindCurrentResolution()
    {
        Resolution r = Screen.currentResolution;
        for (int i = 0; i < supportedResolutions.Length; i++)
        {
            if (supportedResolutions[i].width == r.width &&
                supportedResolutions[i].height == r.height &&
                supportedResolutions[i].refreshRate == r.refreshRate)
            {
                m_selectedResolution = i;
            }
        }

        if (Screen.fullScreenMode == FullScreenMode.Windowed)
        {
            m_windowed = true;
        }
        AplyResolution();
    }
}
