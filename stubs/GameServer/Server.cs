// Stand-in for the game maker's servers (plain: a small HTTP server on 127.0.0.1 that keeps users, records, rooms and tournaments in memory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class User
	{
		public string UserId;
		public string Nickname = "";
		public string FacebookId = "";
		public string Preferences = "";
		public string Records = "";
		public string DeviceId;
		public int Gender, Head = 1, Torso = 1, Foot = 1, RankPoints;
		public bool NewSeason;
		public List<string> Friends = new List<string>();
		public Dictionary<int, float> HillRecords = new Dictionary<int, float>();
		public List<JObject> Messages = new List<JObject>();
	}

	public class Server
	{
		class Member
		{
			public string UserId, Name, FacebookId;
			public int Gender, Head = 1, Torso = 1, Foot = 1, Connected = 1;
			public bool Forgotten;
			public int? Gain;
			public List<JObject> Moves = new List<JObject>();
		}

		class Room
		{
			public int Id, Round, State = 1;
			public bool Started, Finished, Friends;
			public float RoundTime, BetweenRounds, BetweenSeries;
			public DateTime Deadline;
			public DateTime? PauseUntil;
			public List<int> Hills = new List<int>();
			public List<Member> Members = new List<Member>();
		}

		class HillRecord
		{
			public int hill_id;
			public string name;
			public float distance;
			public object profile;
		}

		class Tournament
		{
			public int Id;
			public JObject Data;
			public Room Room = new Room();
		}

		static readonly HashSet<string> UserRequests = new HashSet<string>
		{
			"Login", "SaveHillRecord", "SaveHillsRecords", "SaveUserPreferences", "GetUserRecords", "SetFacebookId", "CreateNewGame",
			"GetRoomState", "SetNewData", "SetNewUserName", "CreateNewFriendsGame", "GetFriendsAllRoomsData", "ForgetFriendsRoom",
			"PushNotificationRegisterDevice", "GetRankPointsResponse", "WipeoutDataForNewSeasonSucess", "GetFriendsRanking",
			"GetActiveTournaments", "RegisterToTournament", "GetTournamentGame", "SetTournamentMove", "GetFacebookGameState",
			"SetFacebookNewMove", "ForgetOnlineTournament", "GetActionMessages", "RemoveActionMessage", "GetFriendsRecordsOnHill",
			"SetFacebookFriends"
		};

		readonly object gate = new object();
		readonly List<(string Path, string Body)> log = new List<(string, string)>();
		readonly List<string> replies = new List<string>();
		readonly Dictionary<string, User> users = new Dictionary<string, User>();
		readonly List<Room> rooms = new List<Room>();
		readonly List<Tournament> tournaments = new List<Tournament>();
		HttpListener listener;
		int nextRoomId = 1, nextMessageId = 1;

		public int Port { get; private set; }
		public string Address => "http://127.0.0.1:" + Port + "/";

		public string AndroidVersion = "1.0.0";
		public string IosVersion = "1.0.0";
		public string Ad;
		public List<int> RanksRange = new List<int> { 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000 };
		public List<int> TournamentScores = new List<int>();
		public List<int> QuickGameHills = new List<int> { 0, 8, 17 };
		/// <summary>Words a nickname may not hold (any case), refused on Register and SetNewUserName.</summary>
		public List<string> BadWords = new List<string> { "idiot" };
		public int PlayersPerGame = 2;
		public float RoundTime = 60, TimeBetweenRounds = 5, TimeBetweenSeries = 10, FriendsRoundTime = 86400;
		public string RecordsKey = "DES_KEY_";
		/// <summary>Added to the server's clock: a test moves the server's time on.</summary>
		public TimeSpan TimeShift;

		public void Start(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add(Address);
			listener.Start();
			Task.Run(Loop);
		}

		public void Stop()
		{
			listener?.Close();
			listener = null;
		}

		public List<(string Path, string Body)> Requests
		{
			get { lock (gate) return log.ToList(); }
		}

		/// <summary>The replies, in the order of Requests.</summary>
		public List<string> Replies
		{
			get { lock (gate) return replies.ToList(); }
		}

		public int Count(string path)
		{
			lock (gate) return log.Count(x => x.Path == path);
		}

		public User AddUser(string userId, string nickname, string preferences = "", string records = "")
		{
			lock (gate)
			{
				var user = new User { UserId = userId, Nickname = nickname, Preferences = preferences, Records = records };
				users[userId] = user;
				return user;
			}
		}

		public User GetUser(string userId)
		{
			lock (gate) return users.TryGetValue(userId ?? "", out var user) ? user : null;
		}

		public int AddActionMessage(string userId, string type, string facebookId, int hillId)
		{
			lock (gate)
			{
				int id = nextMessageId++;
				users[userId].Messages.Add(new JObject { ["id"] = id, ["type"] = type, ["facebook_id"] = facebookId, ["hill_id"] = hillId });
				return id;
			}
		}

		public int AddTournament(string tournamentJson)
		{
			lock (gate)
			{
				var data = JObject.Parse(tournamentJson);
				var t = new Tournament { Id = (int)data["id"], Data = data };
				t.Room.Id = t.Id;
				t.Room.Hills = data["hills"]?.ToObject<List<int>>() ?? new List<int>();
				tournaments.Add(t);
				return t.Id;
			}
		}

		async Task Loop()
		{
			var current = listener;
			while (current != null && current.IsListening)
			{
				HttpListenerContext context;
				try { context = await current.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			try
			{
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				string path = context.Request.Url.AbsolutePath.Trim('/');
				string reply;
				lock (gate)
				{
					log.Add((path, body));
					reply = Answer(path, Parse(body));
					replies.Add(reply);
				}
				context.Response.StatusCode = reply == null ? 404 : 200;
				context.Response.ContentType = "application/json";
				byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				context.Response.Abort();
			}
		}

		static JObject Parse(string body)
		{
			body = body.Trim('\0', ' ', '\r', '\n', '\t');
			try { return body.StartsWith("{") ? JObject.Parse(body) : new JObject(); }
			catch (JsonException) { return new JObject(); }
		}

		static string J(object value) => JsonConvert.SerializeObject(value);
		static string Result(int result) => "{\"result\":" + result + "}";

		string Answer(string path, JObject q)
		{
			DateTime now = DateTime.UtcNow + TimeShift;
			users.TryGetValue((string)q["user_id"] ?? "", out User user);
			switch (path)
			{
				case "VersionTest.php": return J(new { android = AndroidVersion, ios = IosVersion });
				case "AdsData/GetAdData.php": return Ad ?? "";
				case "AdsData/Image.png": return "";
				case "EventsLogger/EventsLogger.php": return Result(1);
				case "Test": return Result(1);
				case "GetServerTime": return J(new { server_time = now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) });
				case "GetRankRangeResponse": return J(new { ranksRange = RanksRange });
				case "GetHillRecord": return J(WorldRecord((int?)q["hill_id"] ?? -1));
				case "GetHillRecords": return J(new { hills = RecordHills().Select(WorldRecord) });
				case "GetRanksRanking": return J(new { best_players = users.Values.OrderByDescending(u => u.RankPoints).Select(RankingPlayer) });
				case "Register": return SetName(user ?? new User { UserId = (string)q["user_id"] ?? "" }, q, true);
			}
			if (user == null)
				return UserRequests.Contains(path) ? Result(-2) : null;
			switch (path)
			{
				case "Login": return Login(user);
				case "SetNewUserName": return SetName(user, q, false);
				case "SaveUserPreferences":
					user.Preferences = (string)q["preferences"] ?? "";
					user.Records = (string)q["records"] ?? user.Records;
					return Result(1);
				case "SaveHillRecord":
					SaveRecord(user, q);
					return Result(1);
				case "SaveHillsRecords":
					foreach (JObject record in (q["records"] as JArray ?? new JArray()).OfType<JObject>())
						SaveRecord(user, record);
					return Result(1);
				case "GetUserRecords":
					return J(new { records = user.HillRecords.Select(r => new { hill_id = r.Key.ToString(), distance = r.Value }) });
				case "SetFacebookId":
					user.FacebookId = (string)q["facebook_id"] ?? "";
					return Result(1);
				case "SetFacebookFriends":
					user.Friends = q["friends"]?.ToObject<List<string>>() ?? new List<string>();
					return Result(1);
				case "PushNotificationRegisterDevice":
					user.DeviceId = (string)q["device_id"];
					return Result(1);
				case "WipeoutDataForNewSeasonSucess":
					user.NewSeason = false;
					return Result(1);
				case "GetRankPointsResponse": return J(new { playerRankPoints = user.RankPoints });
				case "GetFriendsRanking":
					var friends = q["friends"]?.ToObject<List<string>>() ?? new List<string>();
					return J(new { friends_ranking = users.Values.Where(u => u == user || friends.Contains(u.FacebookId)).Select(RankingPlayer) });
				case "GetFriendsRecordsOnHill": return FriendsRecords(user, q);
				case "GetActionMessages": return J(new { messages = user.Messages });
				case "RemoveActionMessage":
					user.Messages.RemoveAll(m => (int)m["id"] == ((int?)q["message"] ?? -1));
					return Result(1);
				case "CreateNewGame": return J(RoomJson(JoinQuickGame(user, q, now), now));
				case "CreateNewFriendsGame": return J(RoomJson(CreateFriendsGame(user, q, now), now));
				case "GetRoomState":
				case "GetFacebookGameState":
					var room = FindRoom(q, path == "GetFacebookGameState");
					return room == null ? Result(-1) : J(RoomJson(room, now));
				case "SetNewData":
				case "SetFacebookNewMove":
					room = FindRoom(q, path == "SetFacebookNewMove");
					return room != null && AddMove(room, user, q, now) ? Result(1) : Result(-1);
				case "GetFriendsAllRoomsData":
					return J(new { user_games = rooms.Where(r => r.Friends && r.Members.Any(m => Is(m, user) && !m.Forgotten)).Select(r => RoomJson(r, now)).ToList() });
				case "ForgetFriendsRoom":
					room = FindRoom(q, true);
					room?.Members.Where(m => Is(m, user)).ToList().ForEach(m => m.Forgotten = true);
					return Result(1);
				case "GetActiveTournaments":
					return J(new
					{
						tournaments = tournaments.Select(t => t.Data),
						user_tournaments = tournaments.Where(t => t.Room.Members.Any(m => Is(m, user))).Select(t => t.Id),
						tournament_scores = TournamentScores
					});
				case "RegisterToTournament":
					var tournament = FindTournament(q);
					if (tournament == null)
						return Result(-1);
					if (!tournament.Room.Members.Any(m => Is(m, user)))
						tournament.Room.Members.Add(new Member { UserId = user.UserId });
					return Result(1);
				case "ForgetOnlineTournament":
					FindTournament(q)?.Room.Members.RemoveAll(m => Is(m, user));
					return Result(1);
				case "GetTournamentGame":
					tournament = FindTournament(q);
					if (tournament == null || (bool?)tournament.Data["is_active"] == false || !tournament.Room.Members.Any(m => Is(m, user)))
						return Result(-1);
					TickTournament(tournament, now);
					return J(RoomJson(tournament.Room, now));
				case "SetTournamentMove":
					tournament = FindTournament(q);
					if (tournament == null)
						return Result(-1);
					TickTournament(tournament, now);
					return AddMove(tournament.Room, user, q, now) ? Result(1) : Result(-1);
			}
			return null;
		}

		string SetName(User user, JObject q, bool register)
		{
			string name = (string)q["name"] ?? "";
			if (users.Values.Any(u => u != user && string.Equals(u.Nickname, name, StringComparison.OrdinalIgnoreCase)))
				return J(new { result = 2, is_taken = true, is_bad = false });
			if (BadWords.Any(w => name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
				return J(new { result = 2, is_taken = false, is_bad = true });
			user.Nickname = name;
			if (register)
			{
				user.Gender = (int?)q["gender"] ?? 0;
				users[user.UserId] = user;
			}
			return Result(1);
		}

		string Login(User user)
		{
			string records = user.Records;
			if (string.IsNullOrEmpty(records))
				records = Encrypt(J(new { records = user.HillRecords.Select(r => new { hill_id = r.Key.ToString(), distance = r.Value }) }));
			var worldRecords = RecordHills().Select(WorldRecord).Select(w => new { hill_id = w.hill_id.ToString(), w.name, w.distance, w.profile });
			return J(new { result = 1, preferences = user.Preferences, records, new_season = user.NewSeason, world_records = worldRecords });
		}

		string Encrypt(string text)
		{
			byte[] key = Encoding.ASCII.GetBytes(RecordsKey);
			using (var des = DES.Create())
			using (var encryptor = des.CreateEncryptor(key, key))
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		void SaveRecord(User user, JObject q)
		{
			int hill = (int?)q["hill_id"] ?? -1;
			float distance = (float?)q["distance"] ?? 0;
			if (!user.HillRecords.TryGetValue(hill, out float old) || distance > old)
				user.HillRecords[hill] = distance;
		}

		IEnumerable<int> RecordHills()
		{
			return users.Values.SelectMany(u => u.HillRecords.Keys).Distinct().OrderBy(h => h);
		}

		static object Avatar(int head, int torso, int foot) => new { head, torso, foot };

		HillRecord WorldRecord(int hill)
		{
			var best = users.Values.Where(u => u.HillRecords.ContainsKey(hill)).OrderByDescending(u => u.HillRecords[hill]).FirstOrDefault();
			if (best == null)
				return new HillRecord { hill_id = hill, name = "", profile = Avatar(1, 1, 1) };
			return new HillRecord { hill_id = hill, name = best.Nickname, distance = best.HillRecords[hill], profile = Avatar(best.Head, best.Torso, best.Foot) };
		}

		static object RankingPlayer(User u)
		{
			return new { name = u.Nickname, profile = Avatar(u.Head, u.Torso, u.Foot), rank_score = u.RankPoints, gender = u.Gender, facebook_id = u.FacebookId };
		}

		string FriendsRecords(User user, JObject q)
		{
			var hills = q["hills"]?.ToObject<List<int>>() ?? new List<int>();
			var friends = users.Values.Where(u => u != user && u.FacebookId != "" && user.Friends.Contains(u.FacebookId)).ToList();
			var result = hills
				.Select(h => new
				{
					hill_id = h,
					records = friends.Where(f => f.HillRecords.ContainsKey(h))
						.Select(f => new { distance = f.HillRecords[h], facebook_id = f.FacebookId, profile = Avatar(f.Head, f.Torso, f.Foot) }).ToList()
				})
				.Where(h => h.records.Count > 0);
			return J(new { hills_records = result });
		}

		Member NewMember(User user, JObject q)
		{
			var avatar = q["avatar"] as JObject;
			var member = new Member { UserId = user.UserId, Name = (string)q["name"], Gender = (int?)q["gender"] ?? user.Gender };
			if (avatar != null)
			{
				user.Head = member.Head = (int?)avatar["head"] ?? 1;
				user.Torso = member.Torso = (int?)avatar["torso"] ?? 1;
				user.Foot = member.Foot = (int?)avatar["foot"] ?? 1;
			}
			return member;
		}

		Room JoinQuickGame(User user, JObject q, DateTime now)
		{
			var room = rooms.FirstOrDefault(r => !r.Friends && !r.Started && r.Members.Any(m => Is(m, user)));
			if (room != null)
				return room;
			room = rooms.FirstOrDefault(r => !r.Friends && !r.Started);
			if (room == null)
			{
				room = new Room { Id = nextRoomId++, Hills = QuickGameHills.ToList(), RoundTime = RoundTime, BetweenRounds = TimeBetweenRounds, BetweenSeries = TimeBetweenSeries };
				rooms.Add(room);
			}
			room.Members.Add(NewMember(user, q));
			if (room.Members.Count >= PlayersPerGame)
				StartRoom(room, now);
			return room;
		}

		Room CreateFriendsGame(User user, JObject q, DateTime now)
		{
			var room = new Room { Id = nextRoomId++, Friends = true, Hills = q["hills"]?.ToObject<List<int>>() ?? new List<int>(), RoundTime = FriendsRoundTime };
			room.Members.Add(NewMember(user, q));
			foreach (string facebookId in q["invited_friends"]?.ToObject<List<string>>() ?? new List<string>())
			{
				var friend = users.Values.FirstOrDefault(u => u.FacebookId == facebookId);
				room.Members.Add(new Member { UserId = friend?.UserId, FacebookId = facebookId });
			}
			rooms.Add(room);
			StartRoom(room, now);
			return room;
		}

		static void StartRoom(Room room, DateTime now)
		{
			room.Started = true;
			room.Round = 0;
			room.State = 3;
			room.Deadline = now.AddSeconds(room.RoundTime);
		}

		Room FindRoom(JObject q, bool friends)
		{
			int id = (int?)q["room_id"] ?? -1;
			return rooms.FirstOrDefault(r => r.Id == id && r.Friends == friends);
		}

		Tournament FindTournament(JObject q)
		{
			int id = (int?)q["tournament"] ?? -1;
			return tournaments.FirstOrDefault(t => t.Id == id);
		}

		bool Is(Member m, User u)
		{
			if (m.UserId == u.UserId)
				return true;
			if (m.UserId == null && !string.IsNullOrEmpty(m.FacebookId) && m.FacebookId == u.FacebookId)
			{
				m.UserId = u.UserId;
				return true;
			}
			return false;
		}

		bool AddMove(Room room, User user, JObject q, DateTime now)
		{
			var member = room.Members.FirstOrDefault(m => Is(m, user));
			Tick(room, now);
			if (member == null || room.State != 3 || member.Connected == 0 || member.Moves.Count != room.Round || !(q["move"] is JObject move))
				return false;
			member.Moves.Add(move);
			Tick(room, now);
			return true;
		}

		JObject ZeroMove(Room room, int round)
		{
			int hill = room.Hills.Count > 0 ? room.Hills[Math.Min(round / 2, room.Hills.Count - 1)] : -1;
			return new JObject { ["roundId"] = round, ["hillId"] = hill, ["distance"] = 0, ["score"] = "0.0" };
		}

		void Tick(Room room, DateTime now)
		{
			if (!room.Started || room.Finished || tournaments.Any(t => t.Room == room))
				return;
			while (true)
			{
				if (room.PauseUntil != null)
				{
					if (now < room.PauseUntil.Value)
					{
						room.State = 2;
						return;
					}
					room.PauseUntil = null;
					room.Round++;
					room.Deadline = now.AddSeconds(room.RoundTime);
				}
				bool timeUp = now >= room.Deadline;
				if (!timeUp && room.Members.Any(m => m.Connected == 1 && m.Moves.Count <= room.Round))
				{
					room.State = 3;
					return;
				}
				foreach (var m in room.Members.Where(m => m.Moves.Count <= room.Round))
				{
					if (m.Connected == 1)
						m.Connected = 0;
					m.Moves.Add(ZeroMove(room, room.Round));
				}
				if (room.Round >= room.Hills.Count * 2 - 1)
				{
					room.Finished = true;
					room.State = 4;
					if (!room.Friends) AwardRankPoints(room);
					return;
				}
				float pause = room.Round % 2 == 0 ? room.BetweenRounds : room.BetweenSeries;
				room.PauseUntil = now.AddSeconds(pause);
				if (pause > 0)
				{
					room.State = 2;
					return;
				}
			}
		}

		static DateTime Time(JToken series, string key)
		{
			return DateTime.Parse((string)series[key], CultureInfo.InvariantCulture);
		}

		void TickTournament(Tournament t, DateTime now)
		{
			var series = t.Data["series_times"] as JArray ?? new JArray();
			var room = t.Room;
			int count = series.Count;
			room.Round = 0;
			for (int i = 0; i < count; i++)
				if (Time(series[i], "startTime") <= now)
					room.Round = i;
			int closed = series.Count(s => Time(s, "endTime") <= now);
			foreach (var m in room.Members)
				while (m.Moves.Count < closed)
					m.Moves.Add(ZeroMove(room, m.Moves.Count));
			room.Started = count > 0 && Time(series[0], "startTime") <= now;
			room.Finished = count == 0 || Time(series[count - 1], "endTime") <= now;
			room.PauseUntil = null;
			if (room.Finished)
				room.State = 4;
			else if (!room.Started)
			{
				room.State = 1;
				room.Deadline = Time(series[0], "startTime");
			}
			else if (now < Time(series[room.Round], "endTime"))
			{
				room.State = 3;
				room.Deadline = Time(series[room.Round], "endTime");
			}
			else
			{
				room.State = 2;
				room.PauseUntil = Time(series[room.Round + 1], "startTime");
			}
		}

		object RoomJson(Room room, DateTime now)
		{
			Tick(room, now);
			DateTime? until = room.State == 2 ? room.PauseUntil : room.State == 4 ? null : (DateTime?)room.Deadline;
			int timeLeft = until == null ? 0 : Math.Max(0, (int)Math.Ceiling((until.Value - now).TotalSeconds));
			return new
			{
				room_id = room.Id,
				started = room.Started ? 1 : 0,
				finished = room.Finished ? 1 : 0,
				current_round = room.Round,
				current_hill_index = room.Hills.Count > 0 ? Math.Min(room.Round / 2, room.Hills.Count - 1) : 0,
				game_state = room.State,
				time_left = timeLeft,
				time_between_rounds = room.BetweenRounds,
				time_between_series = room.BetweenSeries,
				hills = room.Hills,
				users = room.Members.Select(m =>
				{
					users.TryGetValue(m.UserId ?? "", out User u);
					bool fromUser = u != null && m.Name == null;
					return new
					{
						name = m.Name ?? u?.Nickname ?? "",
						score = m.Moves.Sum(Score),
						gender = fromUser ? u.Gender : m.Gender,
						is_connected = m.Connected,
						gain = m.Gain ?? int.MaxValue,
						facebook_id = u?.FacebookId ?? m.FacebookId ?? "",
						avatar = fromUser ? Avatar(u.Head, u.Torso, u.Foot) : Avatar(m.Head, m.Torso, m.Foot),
						moves = m.Moves
					};
				}).ToList()
			};
		}

		/// <summary>A finished quick game is ranked: 10 points for each player beaten, minus 10 for each ahead.</summary>
		void AwardRankPoints(Room room)
		{
			foreach (var m in room.Members)
			{
				float score = m.Moves.Sum(Score);
				m.Gain = 10 * (room.Members.Count(o => o.Moves.Sum(Score) < score) - room.Members.Count(o => o.Moves.Sum(Score) > score));
				if (users.TryGetValue(m.UserId ?? "", out User user))
					user.RankPoints = Math.Max(0, user.RankPoints + m.Gain.Value);
			}
		}

		static float Score(JObject move)
		{
			string text = (string)move["score"] ?? "0";
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value
				: float.TryParse(text, out value) ? value : 0;
		}
	}
}
