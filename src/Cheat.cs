/*
 * Debug panel actions: each public method either changes saved game data through SaveLoad and then
 * saves it, or acts directly on objects in the scene, and the panel turns itself off outside debug
 * builds.
 */
using UnityEngine;

public class Cheat : MonoBehaviour {

    private bool show = true;

	void Start () {
        if (!Debug.isDebugBuild) {
            gameObject.SetActive(false);
        }
	}

    public void AddMoney() {
        SaveLoad.gameData.AddDebugMoney(1000);
        SaveLoad.Save();
    }

    public void Add100Steps() {
        TrackingServiceController.Instance.AddManualSteps();
    }

    public void DeleteMoney() {
        SaveLoad.gameData.DeleteDebugMoney();
        SaveLoad.Save();
    }

    public void ClearAlgae() {
        if (Dirty.Instance!=null) {
            Dirty.Instance.CleanTank();
        }
    }

    public void CheatGrowPlants() {
        Plant[] allPlants = FindObjectsOfType<Plant>();
        foreach (Plant p in allPlants) {
            p.DebugGrow();
        }
    }
    public void ShowAlgae() {
        // Moving the last-cleaned time ten hours back, saving, and reloading the tank makes the
        // tank load as if it had gone uncleaned that long.
        SaveLoad.gameData.tankData.mLastTimeCleaned = SaveLoad.gameData.tankData.mLastTimeCleaned.AddHours(-10);
        SaveLoad.Save();
        Tank.Instance.Load();
    }

    public void ShowHidePanel() {
        // The first call slides the panel 40 units left, and the next slides it back; show records
        // which way the next call moves it.
        if (show) {
            gameObject.transform.position = new Vector3(transform.position.x - 40, transform.position.y, transform.position.z);
            show = false;
        } else {
            gameObject.transform.position = new Vector3(transform.position.x + 40, transform.position.y, transform.position.z);
            show = true;
        }
    }
}
