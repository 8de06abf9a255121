// Stand-in for the game's redeem server: checks a code against a small table of its own and answers its reward,
// or that the code is unknown (INVALID), expired (EXPIRED), used by this user (REDEEMED) or used up (MAX_CLAIM_REACHED).
// Claims are kept in a folder on this machine (env REDEEM_SERVER_PATH, else <persistentDataPath>/RedeemServer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class RedeemServer
{
	class Code
	{
		public DateTime expires;
		public int maxClaims;
		public Dictionary<string, object>[] rewards;
	}

	static readonly Dictionary<string, Code> codes = new Dictionary<string, Code>
	{
		{ "GEMS50", new Code { expires = DateTime.MaxValue, maxClaims = 1000, rewards = new[] {
			Reward("gem", "gem+", 50, 0) } } },
		{ "LOVEBOOST", new Code { expires = DateTime.MaxValue, maxClaims = 1000, rewards = new[] {
			Reward("crit-chance", "crit-chance", 0.05, 600), Reward("lp", "lp+", 100, 0) } } },
		{ "LAUNCH2017", new Code { expires = new DateTime(2017, 12, 31), maxClaims = 1000, rewards = new[] {
			Reward("gem", "gem+", 100, 0) } } },
		{ "FIRSTONE", new Code { expires = DateTime.MaxValue, maxClaims = 1, rewards = new[] {
			Reward("gem", "gem+", 500, 0) } } },
	};

	static Dictionary<string, object> Reward(string id, string type, double value, int duration)
	{
		var r = new Dictionary<string, object> { { "redeemtype", "bonus" }, { "source", "redeem" }, { "id", id }, { "type", type }, { "value", value } };
		if (duration > 0) r["duration"] = duration;
		return r;
	}

	public static string Folder
	{
		get { return Environment.GetEnvironmentVariable("REDEEM_SERVER_PATH") ?? Path.Combine(UnityEngine.Application.persistentDataPath, "RedeemServer"); }
	}

	// Answers the status; on SUCCESS `rewards` holds the code's rewards and the claim is recorded.
	public static string Redeem(string userId, string code, out List<object> rewards)
	{
		rewards = new List<object>();
		Code c;
		if (code == null || !codes.TryGetValue(code.Trim().ToUpper(), out c)) return "INVALID";
		if (DateTime.UtcNow > c.expires) return "EXPIRED";
		Directory.CreateDirectory(Folder);
		string file = Path.Combine(Folder, code.Trim().ToUpper() + ".txt");
		string[] claims = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
		if (claims.Contains(userId)) return "REDEEMED";
		if (claims.Length >= c.maxClaims) return "MAX_CLAIM_REACHED";
		File.AppendAllLines(file, new[] { userId });
		rewards.AddRange(c.rewards.Select(r => (object)new Dictionary<string, object>(r)));
		return "SUCCESS";
	}
}
