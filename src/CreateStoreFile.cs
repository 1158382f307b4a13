/*
 * On Awake, builds a JSON store catalogue in memory under the key "results" and writes it to
 * store.gd under the persistent data path. Slots 0 to 11 become fish and slots 12 to 18 become
 * decorations, each priced from the same index of prices. A further loop gives every slot from 0
 * to 29 an id equal to its index. Chosen slots between 19 and 28 then get special names and fixed
 * prices.
 */
using SimpleJSON;
using UnityEngine;

public class CreateStoreFile : MonoBehaviour {
    /// <summary>
    /// Prices by catalogue slot; for example slot 0 (fish 0) costs 500 and slot 12 (decoration 12)
    /// costs 200.
    /// </summary>
    private static int[] prices = new int[] { 500, 600, 0, 23, 225, 89, 55, 400, 25, 238, 10, 58, 200, 50, 7, 20, 32, 25, 10, 100 };
    private void Awake() {
        JSONClass jsonTest = new JSONClass();
        
        for(int i = 0; i < 12; i++) {
            jsonTest["results"][i]["id_item"].AsInt = i;
            jsonTest["results"][i]["name"] = "fish " + i;
            jsonTest["results"][i]["description"] = "description fish " + i;
            jsonTest["results"][i]["price"].AsInt = prices[i];
        }

        for(int j = 12; j < 19; j++) {
            jsonTest["results"][j]["id_item"].AsInt = j;
            jsonTest["results"][j]["name"] = "decoration " + j;
            jsonTest["results"][j]["description"] = "description dec " + j;
            jsonTest["results"][j]["price"].AsInt = prices[j];
        }

        // Slots that get no name below still carry their own index as id_item.
        for(int i = 0; i < 30; i++) {
            jsonTest["results"][i]["id_item"].AsInt = i;
        }

        //especiais
        jsonTest["results"][25]["id_item"].AsInt = 25;
        // Slot 25 becomes "chest 25" at price 100. The blocks after it set name, description and
        // price by slot index, so slots 23, 24 and 29 keep only an id.
        jsonTest["results"][25]["name"] = "chest " + 25;
        jsonTest["results"][25]["description"] = "description esp " + 25;
        jsonTest["results"][25]["price"].AsInt = 100;

        jsonTest["results"][22]["name"] = "lilypads";
        jsonTest["results"][22]["description"] = "description lily ";
        jsonTest["results"][22]["price"].AsInt = 100;

        jsonTest["results"][26]["name"] = "hermit shell";
        jsonTest["results"][26]["description"] = "description shell ";
        jsonTest["results"][26]["price"].AsInt = 100;

        jsonTest["results"][28]["name"] = "sucker fish";
        jsonTest["results"][28]["description"] = "description sucker fish ";
        jsonTest["results"][28]["price"].AsInt = 33;

        jsonTest["results"][27]["name"] = "magic oyster";
        jsonTest["results"][27]["description"] = "description of magic ";
        jsonTest["results"][27]["price"].AsInt = 35;

        jsonTest["results"][20]["name"] = "grass";
        jsonTest["results"][20]["description"] = "description of grass ";
        jsonTest["results"][20]["price"].AsInt = 36;

        jsonTest["results"][19]["name"] = "bamboo";
        jsonTest["results"][19]["description"] = "description of bamboo ";
        jsonTest["results"][19]["price"].AsInt = 37;

        jsonTest["results"][21]["name"] = "bulbs";
        jsonTest["results"][21]["description"] = "description of bulbs";
        jsonTest["results"][21]["price"].AsInt = 38;

        jsonTest.SaveToFile(Application.persistentDataPath + "/store.gd");
    }
}
