/*
 * Confirms a full restart. On yes it deletes the save, flags the town as a first visit and reloads
 * the Town scene. Open binds the hardware back button to ClickNo, and Close removes that binding.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartGameQuestion : MonoBehaviour
{
    public void ClickYes()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        MonoBehaviourSingleton<PersistenceData>.Instance.DeleteSave();

        // The flag is set before the load so the new Town scene starts as a first visit.
        GameManager.Instance.isFirstTimeTownScene = true;
        SceneManager.LoadScene("Town");
    }

    public void ClickNo()
    {
        MonoBehaviourSingleton<SndManager>.Instance.PlayTapButton();

        Close();
    }

    public void Open()
    {
        gameObject.SetActive(true);
        HardwareButtonService.AddListener(ClickNo);
    }

    public void Close()
    {
        HardwareButtonService.RemoveListener(ClickNo);
        gameObject.SetActive(false);
    }
}
