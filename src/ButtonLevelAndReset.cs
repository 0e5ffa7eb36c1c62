using UnityEngine;
using UnityEngine.UI;

public class ButtonLevelAndReset : MonoBehaviour
{
    /// <summary>
    /// Index passed to SelectManager.OnClickLevel; set per button instance in the scene.
    /// </summary>
    public int level = 0;
    public int reset = 0;

    // Start is called before the first frame update
    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public void OnClickLevel()
    {
        GameObject.FindGameObjectWithTag("SelectManager").GetComponent<SelectManager>().OnClickLevel(level);
    }

    public void OnClickReset()
    {
        GameObject.FindGameObjectWithTag("SelectManager").GetComponent<SelectManager>().OnClickReset(reset);
        // The reset button hides itself after firing, so each reset can be triggered only once
        // until something reactivates it.
        this.gameObject.SetActive(false);
    }
}
