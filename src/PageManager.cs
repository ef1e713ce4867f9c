using System.Collections.Generic;
using UnityEngine;
public enum PageManagerMode
{
    /// <summary>
    /// 非响应模式，页面总是需要等待当前页面关闭后才会打开
    /// </summary>
    Unresponsive,
    /// <summary>
    /// 响应模式，当前页面关闭前就可以打开下个页面
    /// </summary>
    Responsive,
}
/// <summary>
/// 用来管理场景中所有的Page,Page状态的变化，
/// </summary>
public class PageManager : MonoBehaviour {
    /// <summary>
    /// PageManager的ID，用于区分
    /// </summary>
    public string ID;
    /// <summary>
    /// Every PageManager adds itself here in Awake and leaves in OnDestroy. GetManager returns the
    /// first one whose ID matches, so IDs should be unique.
    /// </summary>
    private static List<PageManager> managers = new List<PageManager>();
    /// <summary>
    /// 当前模式，响应/非响应
    /// </summary>
    public PageManagerMode mode;
    /// <summary>
    /// 当前PageManager管理的Page列表
    /// </summary>
    public ScenePageBase[] pages;
    /// <summary>
    /// 当前页面
    /// </summary>
    public string currentPage;
    /// <summary>
    /// 起始页面
    /// </summary>
    public string startPage;

    //下个显示的页面，非响应模式时使用
    private ScenePageBase nextPage;
    private object[] nextParam;
    //当前页面
    private ScenePageBase current;
    //保存各个页面的状态
    private Dictionary<ScenePageBase, PageState> pageStates = new Dictionary<ScenePageBase, PageState>();
    /// <summary>
    /// Returns null for a null or empty id and when nothing matches.
    /// </summary>
    public static PageManager GetManager(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        for (int i = 0; i < managers.Count; i++)
        {
            if (managers[i].ID == id)
            {
                return managers[i];
            }
        }
        return null;
    }
    // Use this for initialization
    void Awake()
    {
        managers.Add(this);
        //添加Page
        for (int i = 0; i < pages.Length; i++)
        {
            // Dictionary.Add throws if the same page appears twice in pages.
            pageStates.Add(pages[i], PageState.Hided);
        }
    }

    void OnDestroy()
    {
        managers.Remove(this);
    }

    void Start()
    {

        // Runs in Start, after every Awake, so all page states exist before the first page is
        // shown.
        ShowPage(startPage);
    }

    /// <summary>
    /// 显示页面
    /// </summary>
    /// <param name="page">页面名称</param>
    /// <param name="param"></param>
    public void ShowPage(string page, params object[] param)
    {
        //查找指定名称的Page
        ScenePageBase targetPage = null;
        for (int i = 0; i < pages.Length; i++)
        {
            // Pages are looked up by GameObject name, and the first match wins.
            if (pages[i].gameObject.name == page)
            {
                targetPage = pages[i];
                break;
            }
        }
        if (targetPage != null)
        {
            // Responsive mode shows the page at once. Unresponsive mode does so only when no page is
            // current; otherwise it hides the current page and queues the target, which
            // OnPageHided shows after the hidden page reports back.
            if (mode == PageManagerMode.Responsive)
            {
                targetPage.Show(param);
                pageStates[targetPage] = PageState.Showing;
            }
            else if (current == null)
            {
                targetPage.Show(param);
                pageStates[targetPage] = PageState.Showing;
            }
            else
            {
                current.Hide();
                nextPage = targetPage;
                nextParam = param;
            }
        }
        else
        {
            Debug.LogError("Page Not Found: " + page);
        }
    }

    /// <summary>
    /// 关闭当前页面，Page的Back方法会调用此方法
    /// </summary>
    public void CloseCurrentPage()
    {
        if (current != null)
        {
            current.Hide();
        }
    }

    /// <summary>
    /// 关闭模态对话框
    /// </summary>
    /// <param name="page"></param>
    public void CloseModalPage(string page)
    {
        for (int i = 0; i < pages.Length; i++)
        {
            if (pages[i].gameObject.name == page)
            {
                pages[i].Hide();
                return;
            }
        }
        Debug.LogError("Page Not Found: " + page);
    }

    /// <summary>
    /// 状态设置为Showed
    /// </summary>
    public void OnPageShowed(ScenePageBase page)
    {
        // Pages not listed in pages are ignored.
        if (this.pageStates.ContainsKey(page))
        {
            this.pageStates[page] = PageState.Showed;
            current = page;
            currentPage = page.gameObject.name;
        }
    }
    /// <summary>
    /// 状态设置为Hided
    /// </summary>
    public void OnPageHided(ScenePageBase page)
    {
        if (this.pageStates.ContainsKey(page))
        {
            this.pageStates[page] = PageState.Hided;
        }
        if (current == page)
        {
            current = null;
            currentPage = null;
        }
        //在非响应模式时，额外执行操作
        if (mode == PageManagerMode.Unresponsive && this.nextPage != null)
        {
            ScenePageBase next = this.nextPage;
            this.nextPage = null;
            next.Show(this.nextParam);
            pageStates[next] = PageState.Showing;
        }
    }


    // Update is called once per frame
    void Update()
    {

    }

}

public enum PageState
{
    Hided,
    Showing,
    Showed,
}
