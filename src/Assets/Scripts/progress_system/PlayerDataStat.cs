using UnityEngine;

//contains basic data which require to calculate skill level in menu . "maybe later we can set a default level here" and all of the user professin level will be saved on playerPrefab

public static class PlayerDataStat {
	
	public static int[] collectionMax = new int[3]{15, 15, 15};
	
	public static int[] moveReqExp = new int[6]{100, 300, 700, 1500, 5000, 10000};
	
	
	//note originally used for companion. not in use at the moment
	public static int[] elementReqExp = new int[2]{1000, 3000};
	public static int[] supportReqExp = new int[2]{500, 2500};
	
	
}
