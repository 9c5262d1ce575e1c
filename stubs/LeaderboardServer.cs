// Stand-in for the game's online leaderboard server: an HttpListener on this machine. POST /score
// takes a ScoreSave and GET /leaderboard?all=… reads a board; both answer with the top three of
// every game on the board asked for. It keeps each player's best score per game, this week and of
// all time, and refuses a save whose app or hash is wrong.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace LeaderboardStandIn {
    public class LeaderboardServer : IDisposable {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> names = new Dictionary<string, string>();
        private readonly Dictionary<int, Dictionary<string, int>> weekBoard = new Dictionary<int, Dictionary<string, int>>();
        private readonly Dictionary<int, Dictionary<string, int>> allBoard = new Dictionary<int, Dictionary<string, int>>();
        private int week;

        /// <summary>Listens on the address, such as "http://localhost:5105/".</summary>
        public LeaderboardServer(string address) {
            listener.Prefixes.Add(address);
            listener.Start();
            Task.Run(serve);
        }

        public static string Hash(string text) {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private async Task serve() {
            while (listener.IsListening) {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch (Exception) { return; }
                string answer;
                lock (names) { answer = handle(context.Request); }
                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private string handle(HttpListenerRequest request) {
            int thisWeek = ISOWeek.GetYear(DateTime.Now) * 100 + ISOWeek.GetWeekOfYear(DateTime.Now);
            if (thisWeek != week) { weekBoard.Clear(); week = thisWeek; }
            bool all = request.QueryString["all"] == "true";
            if (request.HttpMethod == "POST") {
                JsonElement save;
                try { save = JsonDocument.Parse(new StreamReader(request.InputStream).ReadToEnd()).RootElement; } catch (JsonException) { return answer("BAD_REQUEST", null); }
                string id = save.GetProperty("identityID").GetString();
                int game = save.GetProperty("game").GetInt32();
                int score = save.GetProperty("score").GetInt32();
                string app = save.GetProperty("app").GetString();
                all = save.GetProperty("all").GetBoolean();
                if (app != "WS" || save.GetProperty("hash").GetString() != Hash(id + game + score + app)) return answer("REFUSED", null);
                if (!names.ContainsKey(id)) names[id] = "Player " + (names.Count + 1);
                keep(weekBoard, id, game, score);
                keep(allBoard, id, game, score);
            }
            return answer("OK", all ? allBoard : weekBoard);
        }

        private static void keep(Dictionary<int, Dictionary<string, int>> board, string id, int game, int score) {
            if (!board.ContainsKey(game)) board[game] = new Dictionary<string, int>();
            board[game][id] = Math.Max(score, board[game].GetValueOrDefault(id, int.MinValue));
        }

        private string answer(string status, Dictionary<int, Dictionary<string, int>> board) {
            var games = (board ?? new Dictionary<int, Dictionary<string, int>>()).OrderBy(g => g.Key).Select(g => new {
                game = g.Key.ToString(),
                scores = g.Value.OrderByDescending(s => s.Value).Take(3).Select(s => new { name = names[s.Key], score = s.Value })
            });
            return JsonSerializer.Serialize(new { status, games });
        }

        public void Dispose() { listener.Close(); }
    }
}
