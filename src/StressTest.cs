/*
 * Runs a stress test by creating a batch of bots. Each bot starts with its own id, the chosen
 * server, the forced spin result and the list of every id in the batch as its friends. The test
 * number comes from the command line when no graphics device is present, or else from an on-screen
 * field. Bot ids are the number times AmountOfBots plus the bot's index. Bots are created one at a
 * time with a delay between them. Once all exist, the GUI switches from the setup screen to totals
 * of timeouts and active bots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StressTest : JellySingleton<StressTest, StressTest>
{
    private bool _isInit;

    private readonly List<StressTestBot> _bots = new List<StressTestBot>();

    public CKMClient.ServerType Server;
    public int AmountOfBots = 2;
    public Debugger.LogType LogType;

    public int SpinResult = -1;

    public float MinActionDelay = 0.5f;
    public float MaxActionDelay = 1.5f;
    public float BotCreationDelay = 0.3f;

    private bool _isStarting;
    private string _test;
    private int _currentBotCreated;

    private void Start()
    {
        Debugger.InitLogger(LogType);
        // A graphicsDeviceID of 0 is treated as headless: without a number argument the
        // application quits, and otherwise the test starts at once.
        if (SystemInfo.graphicsDeviceID == 0)
        {
            var args = Args();
            if (args == null || args.Count == 0 || !args.ContainsKey("number"))
            {
                Application.Quit();
                return;
            }

            if (args.ContainsKey("amount"))
            {
                AmountOfBots = Convert.ToInt32(args["amount"]);
            }

            StartCoroutine(StartTest(Convert.ToInt32(args["number"])));
        }
    }

    private void OnGUI()
    {
        if (!_isInit)
        {
            ShowPreRun();
        }
        else
        {
            ShowRunStats();
        }
    }

    private static IDictionary<string, string> Args()
    {
        var a = new Dictionary<string, string>();
        var args = Environment.GetCommandLineArgs();
        foreach (var arg in args)
        {
            // Example: "amount=50" stores the key amount with the value 50. Any argument that does
            // not split into exactly two parts stores its text before the first '=' as a key with
            // an empty value. A later duplicate key overwrites the earlier one.
            var splitArg = arg.Split('=');
            if (splitArg.Length == 2)
            {
                a[splitArg[0]] = splitArg[1];
                continue;
            }
            a[splitArg[0]] = string.Empty;
        }
        return a;
    }

    private void ShowPreRun()
    {
        GUI.Label(new Rect(0, 100, 500, 500), _test);
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.BeginVertical();
        if (_isStarting)
        {
            GUILayout.Label(string.Format("Stating test ({0}/{1})", _currentBotCreated, AmountOfBots));
        } else
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Enter your test number: ");
            num = GUILayout.TextArea(num);
            GUILayout.EndHorizontal();

            int i;
            // The test starts only if the button is pressed and the text parses as a number;
            // non-numeric text leaves the setup screen unchanged.
            if (GUILayout.Button("Start") && int.TryParse(num, out i))
            {
                StartCoroutine(StartTest(i));
                _isStarting = true;
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    private string num = "1";

    private IEnumerator StartTest(int number)
    {
        List<string> botFriends = new List<string>();
        for (int botIdx = 0; botIdx < AmountOfBots; botIdx++)
        {
            // Example: with 2 bots and test number 3, the ids are 6 and 7, and both bots receive
            // ["6", "7"] as friends.
            botFriends.Add((botIdx + number * AmountOfBots).ToString());
        }

        for (int botIdx = 0; botIdx < AmountOfBots; botIdx++)
        {
            _currentBotCreated = botIdx + 1;
            GameObject goBot = new GameObject(string.Format("Bot #{0}", botIdx + number * AmountOfBots));
            StressTestBot bot = goBot.AddComponent<StressTestBot>();
            bot.StartBot(botIdx + number * AmountOfBots, Server, SpinResult, botFriends);
            _bots.Add(bot);

            yield return new WaitForSeconds(BotCreationDelay);
        }
        // Set only after the last bot's delay has passed, which switches OnGUI to the stats view.
        _isInit = true;
    }

    private void ShowRunStats()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

        int timeoutCount = 0;
        int activeBots = 0;
        float averageResponseTime = 0;

        foreach (StressTestBot stressTestBot in _bots)
        {
            timeoutCount += stressTestBot.Timeouts;
            if (stressTestBot.IsActive)
            {
                activeBots++;
            }
        }

        GUILayout.BeginVertical();
        GUILayout.Label("Total timeouts: " + timeoutCount);
        GUILayout.Label("Average response time: " + averageResponseTime / AmountOfBots);
        GUILayout.Label("Active bots: " + activeBots);
        GUILayout.EndVertical();

        GUILayout.EndArea();
    }

    public override void Init()
    {
    }

    void OnDestroy()
    {
        Debugger.Destroy();
    }
}
