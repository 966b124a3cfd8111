/*
 * Keeps a stack of dialog instances created from the GameDialogs prefabs, so only the topmost
 * dialog can be closed and each new one draws above the others. ShowGameDialog with active true
 * instantiates the named prefab and pushes it; with false it destroys the top instance only when
 * its name matches. Every open, close or reset raises DlgStateChanged through OnDlgStateChanged,
 * so listeners can react, for example by checking IsDlgShowing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class UIDialogManager : MonoBehaviour {
    public event System.EventHandler DlgStateChanged;
    
    public GameObject[] GameDialogs;
    /// <summary>
    /// The top of the stack is the dialog opened last; entries are clones, named with Unity's
    /// "(Clone)" suffix.
    /// </summary>
    private Stack<GameObject> activeDlgs = new Stack<GameObject>();
    
    private void Awake()
    {
        if (GameDirector.Instance != null)
        {
            GameDirector.Instance.dialogs = this;
        }
    }
    
    // Use this for initialization
    void Start () {
        
        InitGameDialog();
    
    }
    
    // Update is called once per frame
    void Update () {
    }
    
    
    public bool IsDlgShowing()
    {
        return activeDlgs.Count > 0;
    }
    
    public void InitGameDialog()
    {
        // With no prefabs configured the reset stops here, leaving any open dialogs in place and
        // firing no event.
        if(GameDialogs.Length <=0)
        {
            return;
        }
        
        foreach (var dlg in activeDlgs)
        {
            dlg.SetActive(false);
            Destroy(dlg);
        }
        activeDlgs.Clear();
        
        OnDlgStateChanged(System.EventArgs.Empty);
    }
    
    
    /// <summary>
    /// Peeks by popping and pushing back; a match on either the prefab name or its clone name
    /// counts, and an empty stack gives false.
    /// </summary>
    public bool IsTopDialog(string canvasDlgName)
    {
        bool result = false;
        if(activeDlgs.Count > 0)
        {
            var pop = activeDlgs.Pop();
            if( pop.name == canvasDlgName || pop.name == canvasDlgName + "(Clone)")
            {
                result = true;
            }
            activeDlgs.Push(pop);
        }
        return result;
    }
    
    public GameObject ShowGameDialog(string canvasDlgName, bool active)
    {
        if(!active)
        {
            if(activeDlgs.Count > 0)
            {
                var pop = activeDlgs.Pop();
                // Closing is refused, with a log message, unless the named dialog is on top.
                if( pop.name == canvasDlgName || pop.name == canvasDlgName + "(Clone)")
                {
                    pop.SetActive(active);
                    Destroy(pop);
                    
                    OnDlgStateChanged(System.EventArgs.Empty);
                }
                else
                {
                    activeDlgs.Push(pop);
                    Debug.Log(string.Format("Can't set active {1} to '{0}', it's not top.", canvasDlgName, active));
                }
            }
            else
            {
                Debug.Log("No Dialog to be deactivate.");
            }
            return null;
        }
        
        
        
        // Opening a dialog that is already on top is ignored, but one open lower in the stack gets
        // a second instance.
        if (IsTopDialog(canvasDlgName))
        {
            Debug.Log(string.Format("dlg '{0}' is already on the top.", canvasDlgName));
            return null;
        }
        
        GameObject prefabDlg = null;
        
        // The first prefab whose name matches exactly is used.
        for (int i = 0; i < GameDialogs.Length; i++)
        {
            if ( GameDialogs[i].name == canvasDlgName)
            {
                prefabDlg = GameDialogs[i];
                break;
            }
        }
        
        if (prefabDlg != null)
        {
            //set new dialog into pool
            GameObject newDlg = Instantiate(prefabDlg, Vector2.zero, Quaternion.identity);
            activeDlgs.Push(newDlg);
            // Sort order grows with stack depth: the first dialog gets 100 and the third gets 300,
            // so newer dialogs draw over older ones.
            newDlg.GetComponent<Canvas>().sortingOrder =  100 * activeDlgs.Count;
            newDlg.SetActive(active);
            
            OnDlgStateChanged(System.EventArgs.Empty);
            return newDlg;
        }
        
        Debug.Log(string.Format("Can't find dialog with name '{0}'.", canvasDlgName));
        
        return null;
        
    }

    public virtual void OnDlgStateChanged(System.EventArgs e)
    {
        if(DlgStateChanged != null)
            DlgStateChanged(this, e);
    }
}
