/*
 * Sends analytics events as HTTP GET requests built on a configured URL, and does nothing when
 * that URL is empty. One instance is created from the static constructor and published in Awake,
 * which also hooks purchase and disconnect events and starts a ping every minute. Sends requested
 * through SendOnMainThread go into a locked queue that Update drains, so those sends run on the
 * Unity main thread.
 */
using Network;
using Network.Packets;
using Prime31;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MetricsManager : MonoBehaviour
{
    private const int PING_DELAY = 60; // seconds
    public static MetricsManager instance;

    /// <summary>
    /// Numbers each request from 0 for the life of this instance; it advances only when the URL is
    /// set, since Send returns before reaching it.
    /// </summary>
    private int m_SequenceNum = 0;
    /// <summary>
    /// Stays fixed for the instance, tying all of its events to one session.
    /// </summary>
    private Guid m_SessionUUID = Guid.NewGuid();

    Queue<Action> m_ExecuteOnMainThread = new Queue<Action>( );	

    static MetricsManager()
    {
        PluginUtility.CreateSinglton<MetricsManager>();
    }
	
    public void Send(MetricsEventType _event, Dictionary<string, string> _params = null)
    {
        if (string.IsNullOrEmpty(AppConfig.METRICS_URL))
            return;

        StringBuilder requestStr = new StringBuilder();
        requestStr.Append(AppConfig.METRICS_URL);
        // Example: the third event sent carries event_seq=2, and rand is Random.value times 1000
        // rounded down, so 0 to 1000.
        requestStr.AppendFormat("?type=" + _event.ToString());
        requestStr.AppendFormat("&event_seq=" + m_SequenceNum++);
        requestStr.AppendFormat("&time=" + Utility.GetUnixTicksTimeStamp());
        requestStr.AppendFormat("&rand=" + Mathf.FloorToInt(UnityEngine.Random.value * 1000));

        if (_params != null)
        {
            StringBuilder argsValue = new StringBuilder();
            // The parameters are serialized to JSON and URL-escaped as a single args value.
            argsValue.Append(_params.toJson());
            string argsValueString = argsValue.ToString();
            requestStr.AppendFormat("&args=" + WWW.EscapeURL(argsValueString));
        }

        requestStr.AppendFormat("&session_uuid=" + m_SessionUUID.ToString());
        requestStr.AppendFormat("&" + Utility.GetRequestParams(false));

        Print.Log("MetricsManager will send " + requestStr.ToString());

        HttpManager.GET("metrics", requestStr.ToString(), null, true, true);
    }

    public void SendOnMainThread(MetricsEventType _event, Dictionary<string, string> _params = null)
    {
        if (string.IsNullOrEmpty(AppConfig.METRICS_URL))
            return;
        // The queue is shared with Update, so both sides lock it.
        lock (m_ExecuteOnMainThread)
        {
            m_ExecuteOnMainThread.Enqueue(() => Send(_event, _params));
        }
    }

    void Awake()
    {
        instance = this;
        EventSink.BoughtGold += EventSink_BoughtGold;
        EventSink.BoughtLotteryTickets += EventSink_BoughtLotteryTickets;
        EventSink.BoughtChips += EventSink_ChipsBought;
        EventSink.DisconnectedFromServer += EventSink_DisconnectedFromServer;

        StartCoroutine(PingSender());
    }

    void Update()
    {
        lock (m_ExecuteOnMainThread)
        {
            // Runs the sends queued from other threads.
            while (m_ExecuteOnMainThread.Count > 0)
            {
                m_ExecuteOnMainThread.Dequeue().Invoke();
            }
        }
    }
    
    void OnDestroy()
    {
        instance = null;
        // Unsubscribing removes the static EventSink's references to this destroyed object.
        EventSink.BoughtGold -= EventSink_BoughtGold;
        EventSink.BoughtLotteryTickets -= EventSink_BoughtLotteryTickets;
        EventSink.BoughtChips -= EventSink_ChipsBought;
        EventSink.DisconnectedFromServer -= EventSink_DisconnectedFromServer;

        StopAllCoroutines();
    }

    System.Collections.IEnumerator PingSender()
    {
        while (true)
        {
            // The first ping goes out at once, then one every PING_DELAY seconds until OnDestroy
            // stops the coroutines.
            Send(MetricsEventType.PING);
            yield return new WaitForSeconds(PING_DELAY);
        }
    }

    void SendEvenStoreTransaction(string _currency, double _amount)
    {
        // Balances are read from Account when the purchase event is handled, so they reflect the
        // state at that moment.
        Send(MetricsEventType.EVENT_STORE_TRANSACTION, new Dictionary<string, string>() 
        { 
            { "type", _currency },
            { "amount", _amount.ToString() },
            { "chips_balance", Account.instance.Info.Amount.ToString() },
            { "lottery_balance", Account.instance.Info.LotteryTicketsNum.ToString() },
            { "gold_balance", Account.instance.Info.Gold.ToString() }
        });
    }

    void EventSink_BoughtGold(BoughtGoldEventArgs _Args)
    {
        SendEvenStoreTransaction("gold", _Args.Amount);
    }
	
    void EventSink_BoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args)
    {
        SendEvenStoreTransaction("lottery", _Args.Amount);
    }
	
    void EventSink_ChipsBought(BoughtChipsEventArgs _Args) 
    {
        SendEvenStoreTransaction("chips", _Args.Amount);
    }

    void EventSink_DisconnectedFromServer()
    {
        Send(MetricsEventType.NETWORK_ERROR);
    }
}
