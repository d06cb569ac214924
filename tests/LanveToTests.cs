/*
 * Checks that the client component's interop event providers connect handlers to both of its
 * outgoing interfaces. An in-memory connection point records the sinks a provider advises. The
 * test then calls each sink's methods as the component would, expects the subscribed handlers to
 * run, and expects unsubscribing to unadvise that handler's sink.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using LanveTo;
using Xunit;

public class LanveToTests
{
    // A connection point in memory: it keeps the sinks advised on it, as the component would.
    class Point : IConnectionPoint, IConnectionPointContainer
    {
        public Dictionary<int, object> Sinks = new Dictionary<int, object>();
        public Guid Iid;
        public void Advise(object sink, out int cookie) { cookie = Sinks.Count + 1; Sinks[cookie] = sink; }
        public void Unadvise(int cookie) { Sinks.Remove(cookie); }
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { Iid = riid; ppCP = this; }
        public void EnumConnectionPoints(out IEnumConnectionPoints e) { e = null; }
        public void GetConnectionInterface(out Guid iid) { iid = Iid; }
        public void GetConnectionPointContainer(out IConnectionPointContainer c) { c = this; }
        public void EnumConnections(out IEnumConnections e) { e = null; }
    }

    /// <summary>
    /// Finds the named provider type in the interop assembly by reflection and creates it, passing
    /// the point as its constructor's only argument, so the provider looks up and advises on that
    /// point.
    /// </summary>
    static T Provider<T>(string name, Point point) =>
        (T)Activator.CreateInstance(typeof(WelbeViaClientComClass).Assembly.GetType("LanveTo." + name), point);

    [Fact]
    public void EventsReachHandlersThroughBothSourceInterfaces()
    {
        var point = new Point();
        var events = Provider<_IWelbeViaClientEvents_Event>("_IWelbeViaClientEvents_EventProvider", point);
        uint failed = 0; string message = null;
        _IWelbeViaClientComEvents_OnLogonFailedEventHandler onFailed = code => failed = code;
        events.OnLogonFailed += onFailed;
        events.OnCustomMessage += (id, text) => message = text;
        // On the first subscription the provider asked the container for the connection point of
        // this events interface's GUID, which FindConnectionPoint recorded.
        Assert.Equal(typeof(_IWelbeViaClientEvents).GUID, point.Iid);
        foreach (_IWelbeViaClientEvents sink in point.Sinks.Values) { sink.OnLogonFailed(30126); sink.OnCustomMessage(1, "hi"); }
        Assert.Equal(30126u, failed);
        Assert.Equal("hi", message);
        events.OnLogonFailed -= onFailed;
        // Two handlers were subscribed and one sink is expected to remain, so each handler was
        // advised as a sink of its own and removing one unadvises only that one.
        Assert.Single(point.Sinks);

        var comPoint = new Point();
        var comEvents = Provider<_IWelbeViaClientComEvents_Event>("_IWelbeViaClientComEvents_EventProvider", comPoint);
        bool loggedOut = false;
        comEvents.OnLogout += () => loggedOut = true;
        Assert.Equal(typeof(_IWelbeViaClientComEvents).GUID, comPoint.Iid);
        foreach (_IWelbeViaClientComEvents sink in comPoint.Sinks.Values) sink.OnLogout();
        Assert.True(loggedOut);
    }
}
