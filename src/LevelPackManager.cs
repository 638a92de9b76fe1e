/*
 * Builds a static, shared table of level packs from a text asset and totals the medals earned in
 * each pack. Awake reads the asset line by line. A line containing a hyphen opens a new pack, and
 * every other line is stored in the current pack as a "title,theme" string. It then calls
 * RecalculateMedalsObtained, which reads that table and writes per-pack and overall medal totals
 * into StatsManager's static counters. Other code can call the recalculation again later, but only
 * after the table holds the packs.
 */
using UnityEngine;
using System.IO;

public class LevelPackManager : MonoBehaviour
{
	
	[SerializeField]
	private TextAsset levelList;
	
	/// <summary>
	/// Outer index is the pack, in the order headers appear in the asset; inner entries are
	/// "title,theme" strings. Being static, it is shared by every instance and outlives scene
	/// loads.
	/// </summary>
	public static System.Collections.Generic.List<System.Collections.Generic.List<string> > levelPacks = new System.Collections.Generic.List<System.Collections.Generic.List<string> >();

	public static System.Collections.Generic.List<System.Collections.Generic.List<string> > LevelPacks {
		get{return levelPacks;}
		set {levelPacks = value;}
	}

	/// <summary>
	/// Replaces the table with a fresh list before parsing, so a second Awake rebuilds it instead
	/// of appending; with no asset assigned the table stays empty.
	/// </summary>
	public void Awake() {
		LevelPackManager.levelPacks = new System.Collections.Generic.List<System.Collections.Generic.List<string> >();
		if(levelList != null) {
			//Loads the name
			StringReader reader = new StringReader(levelList.text);
			string line = reader.ReadLine();
			// Starts at -1 so the first header line raises it to index 0, matching the pack it
			// just added.
			int levelArea = -1;
			while(line != null) {
				// Any hyphen anywhere in the line makes it a header, so a title containing one
				// also starts a new pack. For example, "-A", "L1,x", "L2,y", "-B" gives packs
				// [["L1,x","L2,y"],[]].
				if(line.Contains("-")) {
					levelArea++;
					LevelPackManager.levelPacks.Add(new System.Collections.Generic.List<string>());
					line = reader.ReadLine();
				}
				else {
					string[] fields = line.Split(','); //First is level title, second its theme
					// Keeps only the first two fields, so any extra comma-separated fields on a
					// level line are dropped. A line without a comma makes fields[1] throw
					// IndexOutOfRangeException.
					LevelPackManager.levelPacks[levelArea].Add(fields[0] + "," + fields[1]); 
					line = reader.ReadLine();
				}
			}
		}
		
		RecalculateMedalsObtained();
	}
	
	/// <summary>
	/// Assumes at least seven packs exist; indexes 0 to 6 map, in order, to the Eden, Caves, Mines,
	/// Aqua, Psycho, Dark and Center counters, and later packs are not counted.
	/// </summary>
	public static void RecalculateMedalsObtained() {
		StatsManager.AllObtainedMedals = 0;
		
		StatsManager.ObtainedMedalsEden= 0;
		StatsManager.ObtainedMedalsCaves = 0;
		StatsManager.ObtainedMedalsMines = 0;
		StatsManager.ObtainedMedalsAqua = 0;
		StatsManager.ObtainedMedalsPsycho = 0;
		StatsManager.ObtainedMedalsDark = 0;
		StatsManager.ObtainedMedalsCenter = 0;
		int recalculatedMedalNumber=0;
		// Only the title before the first comma is used to look up each level's medals.
		for(int i=0;i<LevelPackManager.levelPacks[0].Count;i++)
		{
			string[] fields = LevelPackManager.levelPacks[0][i].Split(',');
			StatsManager.ObtainedMedalsEden += StatsManager.GetNumberOfMedalsLevel(fields[0]);
			recalculatedMedalNumber += StatsManager.GetNumberOfMedalsLevel(fields[0]);
		}
		
		for(int i=0;i<LevelPackManager.levelPacks[1].Count;i++)
		{
			string[] fields = LevelPackManager.levelPacks[1][i].Split(',');
			StatsManager.ObtainedMedalsCaves += StatsManager.GetNumberOfMedalsLevel(fields[0]);
			recalculatedMedalNumber += StatsManager.GetNumberOfMedalsLevel(fields[0]);
		}
		
		for(int i=0;i<LevelPackManager.levelPacks[2].Count;i++)
		{
			string[] fields = LevelPackManager.levelPacks[2][i].Split(',');
			StatsManager.ObtainedMedalsMines += StatsManager.GetNumberOfMedalsLevel(fields[0]);
			recalculatedMedalNumber += StatsManager.GetNumberOfMedalsLevel(fields[0]);
		}
		
		for(int i=0;i<LevelPackManager.levelPacks[3].Count;i++)
		{
			string[] fields = LevelPackManager.levelPacks[3][i].Split(',');
			StatsManager.ObtainedMedalsAqua += StatsManager.GetNumberOfMedalsLevel(fields[0]);
			recalculatedMedalNumber += StatsManager.GetNumberOfMedalsLevel(fields[0]);
		}
		
		for(int i=0;i<LevelPackManager.levelPacks[4].Count;i++)
		{
			string[] fields = LevelPackManager.levelPacks[4][i].Split(',');
			StatsManager.ObtainedMedalsPsycho += StatsManager.GetNumberOfMedalsLevel(fields[0]);
			recalculatedMedalNumber += StatsManager.GetNumberOfMedalsLevel(fields[0]);
		}
		
		for(int i=0;i<LevelPackManager.levelPacks[5].Count;i++)
		{
			string[] fields = LevelPackManager.levelPacks[5][i].Split(',');
			StatsManager.ObtainedMedalsDark += StatsManager.GetNumberOfMedalsLevel(fields[0]);
			recalculatedMedalNumber += StatsManager.GetNumberOfMedalsLevel(fields[0]);
		}
		
		for(int i=0;i<LevelPackManager.levelPacks[6].Count;i++)
		{
			string[] fields = LevelPackManager.levelPacks[6][i].Split(',');
			StatsManager.ObtainedMedalsCenter += StatsManager.GetNumberOfMedalsLevel(fields[0]);
			recalculatedMedalNumber += StatsManager.GetNumberOfMedalsLevel(fields[0]);
		}

		// The total is built in a local variable and assigned once, so AllObtainedMedals equals
		// the sum of the seven pack counters.
		StatsManager.AllObtainedMedals = recalculatedMedalNumber;
	}
}
