/*
 * Holds an array of forge records and an integer list named cardsList; Start is empty.
 */
using System.Collections.Generic;
using Game.Backend.DataModels;

public class BlacksmithModel : BlacksmithElement {

    public BlacksmithData.ForgeData[] ForgeList { get; set; }
    public List<int> cardsList { get; set; }

    void Start() {

    }
}
