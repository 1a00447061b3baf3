using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using Fungus;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Shared delay in seconds: the shown balance waits this long, and coin popups fade over the
    /// same time.
    /// </summary>
    public static float CHANGE_BALANCE_COOLDOWN = 1.25f;

    public Flowchart mainFlowchart;
    public Flowchart startFlowchart;
    public GUIController controllerGUI;

    private SavedInt totalBalance;
    private SavedInt currentBalance;
    private float saveDelay = 0;

    /// <summary>
    /// Общий баланс (сколько за всю игру накоплено денег)
    /// </summary>
    public int TotalBalance
    {
        get
        {
            // Lazy load covers access before Awake, for example from other objects' Awake; 10 is
            // the starting amount.
            if (totalBalance == null)
                totalBalance = new SavedInt(SavedPrefs.GetInt("totalBalance", 10));

            return totalBalance.Value;
        }
    }

    /// <summary>
    /// Текущий баланс (сколько сейчас)
    /// </summary>
    public int CurrentBalance
    {
        get
        {
            if (currentBalance == null)
                currentBalance = new SavedInt(SavedPrefs.GetInt("currentBalance", 10));

            return currentBalance.Value;
        }
    }

    private void Awake()
    {
        totalBalance = new SavedInt(SavedPrefs.GetInt("totalBalance", 10));
        currentBalance = new SavedInt(SavedPrefs.GetInt("currentBalance", 10));

        
         // проверка времени
        int lastTime = SavedPrefs.GetInt("lastTime", 0);
        // time variable for the start flowchart: 0 means a new day has passed, 1 means not yet, 2
        // means time could not be fetched.
        int state = 1;
        int curTime = 0;
        try
        {
            curTime = GetNetworkTime();
        } catch (Exception e)
        {
            Debug.Log(e);
            state = 2;
        }
        


        // 86400 seconds, which is one day; lastTime is saved only when that passes.
        if (state != 2 && curTime > lastTime + 60 * 60 * 24)
        { 
            state = 0;
            lastTime = curTime;
            SavedPrefs.SetInt("lastTime", lastTime);
        }

        startFlowchart.SetIntegerVariable("time", state);
    }



    void Start()
    {
        // Pushes balances into the flowchart before Start runs, so the first block sees real
        // values.
        UpdateVars();

        // Execute the "Start" block in the Flowchart (if it exists)
        mainFlowchart.ExecuteBlock("Start");


        // таймер для сохранения
        StartCoroutine(SaveCoroutine());
    }

    void Update()
    {
        UpdateVars();
    }

    /// <summary>
    /// сохранить все данные в случае закрытия игры
    /// </summary>
    private void OnApplicationQuit()
    {
        RealSave();
    }

    /// <summary>
    /// сохранить все данные в случае сворачивания игры
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // Also called on resume with false; saving then is harmless.
        RealSave();
    }

    /// <summary>
    /// Обновить значения с игровыми переменными
    /// </summary>
    private void UpdateVars()
    {
        mainFlowchart.SetIntegerVariable("totalBalance", totalBalance.Value);
        mainFlowchart.SetIntegerVariable("currentBalance", currentBalance.Value);
    }

    /// <summary>
    /// Измение баланса + спавн иконки с агнимацией
    /// </summary>
    /// <param name="delta">на сколько?</param>
    public void ChangeBalance(int delta)
    {
        controllerGUI.SpawnMoney(delta);

        // Only gains count toward the total; spending lowers only the current balance.
        if (delta > 0)
            totalBalance.Change(delta);

        currentBalance.Change(delta);

        // Small changes are grouped into one delayed save; changes of 50 or more are written at
        // once.
        if (Mathf.Abs(delta) < 50)
            Save();
        else 
            RealSave();
    }

    /// <summary>
    /// Запрашивает сохранение в следующие 5 секунд
    /// </summary>
    public void Save()
    {
        // A pending save is not pushed back; more calls within the window join the same save.
        if (saveDelay <= 0)
        {
            saveDelay += 5;
        }
    }
    
    /// <summary>
    /// Красивый таймер для сохранения
    /// </summary>
    private IEnumerator SaveCoroutine()
    {
        while (true)
        {
            if (saveDelay > 0)
            {
                // Counts down one per second, so a requested save lands about five seconds later.
                saveDelay--;
                if (saveDelay <= 0)
                {
                    saveDelay = 0;
                    RealSave();
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Сохранить все данные
    /// </summary>
    private void RealSave()
    {
        SavedPrefs.SetInt("currentBalance", currentBalance.Value);
        SavedPrefs.SetInt("totalBalance", totalBalance.Value);
    }

    public int GetNetworkTime()
    {
        const string ntpServer = "pool.ntp.org";

        // NTP message size - 16 bytes of the digest (RFC 2030)
        var ntpData = new byte[48];

        //Setting the Leap Indicator, Version Number and Mode values
        ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)

        // Only the first resolved address is used; a DNS failure throws, and Awake treats that as
        // state 2.
        var addresses = Dns.GetHostEntry(ntpServer).AddressList;

        //The UDP port number assigned to NTP is 123
        var ipEndPoint = new IPEndPoint(addresses[0], 123);
        //NTP uses UDP

        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        socket.Connect(ipEndPoint);

        //Stops code hang if NTP is blocked
        socket.ReceiveTimeout = 3000;

        socket.Send(ntpData);
        socket.Receive(ntpData);
        socket.Close();

        // The result is the server's transmit time in Unix seconds: reply bytes 40-43 are its whole
        // seconds since 1900, big-endian.
        long epoch = new DateTime(1970, 1, 1).Ticks;
        long seconds = (long)ntpData[40] << 24 | (long)ntpData[41] << 16 | (long)ntpData[42] << 8 | ntpData[43];
        var intPart = (new DateTime(1900, 1, 1).AddSeconds(seconds).Ticks - epoch) / TimeSpan.TicksPerSecond;

        // Fits an int until 2038.
        return (int)intPart;
    }
}
