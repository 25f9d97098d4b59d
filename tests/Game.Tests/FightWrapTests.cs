using System;
using System.IO;
using Xunit;

public class FightWrapTests
{
	[Fact]
	public void Scratch()
	{
		string data = PlayerRun.NewPlayerData();
		SaveTests.WriteInTournamentSave(data);
		string cmds = File.ReadAllText("/tmp/fw/cmds.txt");
		if (cmds.StartsWith("TIER2\n"))
		{
			cmds = cmds.Substring(6);
			SaveDocument doc = SaveDocument.Load(SaveTests.SavePath(data));
			SaveObject t = (SaveObject)doc.Root["Tournament"];
			t["Tier"] = 2;
			SaveArray statuses = (SaveArray)t["Statuses"];
			SaveArray won = new SaveArray();
			foreach (int i in new[] { 1, 0, (int)TournamentData.CombatData.CombatStatus.FINISHED })
				won.Add(i);
			statuses.Add(won);
			doc.Save(SaveTests.SavePath(data));
		}
		if (cmds.StartsWith("HP "))
		{
			int hp = int.Parse(cmds.Substring(3, cmds.IndexOf('\n') - 3));
			cmds = cmds.Substring(cmds.IndexOf('\n') + 1);
			SaveDocument doc = SaveDocument.Load(SaveTests.SavePath(data));
			((SaveObject)doc.Root["PlayerProfile"])["CurrentHP"] = hp;
			doc.Save(SaveTests.SavePath(data));
		}
		if (cmds.Contains("WIN"))
		{
			System.Text.StringBuilder c = new System.Text.StringBuilder();
			for (int i = 0; i < 50; i++) c.Append("swipe right\nwait 0.3\n");
			cmds = cmds.Replace("WIN\n", c.ToString());
		}
		File.WriteAllText("/tmp/fw/out.txt", SaveTests.Run("wait 6\ntap Fight\n" + cmds, data));
	}
}
