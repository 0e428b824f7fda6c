/*
 * Links a set of registered components to an HTTP server through a prioritized request queue.
 * Configure builds the PriorityCommUtil and registers this object, and RegistrationFinished later
 * hands every registered component a reference back to it. Connect then starts the queue, which
 * calls back into the ICommUtil members to send heartbeats, ask for initialization and reconnect.
 * Each request is sent as an async HTTP call from SendMessage and answered in OnHttpResponse.
 * Heartbeats there set the communicating state, while other replies are parsed in processResponse
 * and routed by runtime type to the cached lists or to the component that sent the request.
 */
using System;
using System.Collections.Generic;

using Crestron.SimplSharp;                      			    // For Basic SIMPL# Classes
using Newtonsoft.Json;
using ZENLETIX.SimplSharp.Library.IO.Utilities;
using ZENLETIX.SimplSharp.Library.Web;
using ZENLETIX.SimplSharp.Library.Web.Http;
using ZENLETIX.SimplSharp.Library.Comm;
using ZENLETIX.SimplSharp.Library.Comm.Common;
using ZENLETIX.SimplSharp.Library.Comm.Priority;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Components.Registration;

using GarveLio.ISAAC.CommLib.Components;
using GarveLio.ISAAC.CommLib.IsaacSupport;
using GarveLio.ISAAC.CommLib.ProtocolSupport;
using GarveLio.ISAAC.CommLib.Events;
using GarveLio.ISAAC.CommLib.Models;
using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib
{
    public class CommandProcessor : ICommUtil<HttpRequest>, IIsaacProcessor, IDisposable
    {
        #region Constants
        /// <summary>
        /// Number of priority queues given to PriorityCommUtil; the IsaacQueuePriority value is
        /// cast straight to a queue index in IIsaacProcessor.Enqueue.
        /// </summary>
        private const ushort PRIORITY_COUNT = 3;
        #endregion
        
        #region Events
        public event InitializationEventHandler OnInitializationChange;
		public event CommunicatingEventHandler OnCommunicationChange;
		public event DebugEventHandler OnDebugMessage;
		public event EventHandler OnReadyState;
		#endregion
		
		#region Properties
		/// <summary>
		/// Set only by RegistrationFinished, and only when the Registrar returned a component list.
		/// </summary>
		public bool Ready { get; private set; }
		public string IPAddress { get; set; }
		public string ModuleId { get; set; }
		public string ModulePassword { get; set; }
		/// <summary>
		/// Seconds between variable pushes, used as a divisor of the current clock second, so it
		/// must be nonzero; with 5, pushes happen at seconds 0, 5, 10 and so on.
		/// </summary>
		public ushort UpdateTime { get; set; }
		/// <summary>
		/// Seconds between polls, also a divisor of the clock second; the default 30 polls at
		/// seconds 0 and 30, and any value of 60 or more matches only second 0.
		/// </summary>
		public ushort PollTime { get; set; }
		public bool IsCommunicating { get; private set; }
		public bool IsInitialized { get; private set; }
		protected PriorityCommUtil<HttpRequest> commUtil = null;
		protected List<IComponent> myComponents = null;
		
		/// <summary>
		/// The lock covers only reading or replacing the list reference; the getter returns null
		/// only if entering the lock throws.
		/// </summary>
		protected List<ScheduleResponseBody> Schedule
		{
		    get { try { scheduleLock.Enter(); return _Schedule; } catch {} finally { scheduleLock.Leave(); } return null; }
		    private set { try { scheduleLock.Enter(); _Schedule = value; } catch {} finally { scheduleLock.Leave(); } }
		}
		protected List<EventInfo> Events 
		{
		    get { try { eventLock.Enter(); return _Events; } catch {} finally { eventLock.Leave(); } return null; }
		    private set { try { eventLock.Enter(); _Events = value; } catch {} finally { eventLock.Leave(); } }
		}
		protected List<VariableInfo> Variables 
		{
		    get { try { variableLock.Enter(); return _Variables; } catch {} finally { variableLock.Leave(); } return null; }
		    private set { try { variableLock.Enter(); _Variables = value; } catch {} finally { variableLock.Leave(); } }
		}
		
		/// <summary>
		/// Starts as an empty list in the constructor and is only cleared by reinitialize, so
		/// replies can be added to the same instance.
		/// </summary>
		private List<ScheduleResponseBody> _Schedule = null;
		/// <summary>
		/// Null until the first event list reply, and set back to null by reinitialize;
		/// GetInitialized treats null in both this and _Variables as a signal to query again.
		/// </summary>
		private List<EventInfo> _Events = null;
		private List<VariableInfo> _Variables = null;
		#endregion

        #region Globals
        /// <summary>
        /// Maps an event Id from the server to the component whose ExternalRef matches it; used by
        /// ProcessEvents and CheckSchedule.
        /// </summary>
        protected Dictionary<string, IEventComponent> EventComponents = null;
        /// <summary>
        /// Points at this object so the explicit interface Enqueue implementations below can be
        /// called without a cast.
        /// </summary>
        protected IIsaacProcessor processor = null;
        private CCriticalSection scheduleLock = null;
        private CCriticalSection variableLock = null;
        private CCriticalSection eventLock = null;
        /// <summary>
        /// One-shot timer that is re-created every tick while initialized; null when stopped.
        /// </summary>
        private CTimer UpdateTimer = null;
        public ushort Id { get; private set; }
		#endregion
		
		#region Constructor
        public CommandProcessor()
        {
            IPAddress = string.Empty;
            ModuleId = string.Empty;
            ModulePassword = string.Empty;
            IsCommunicating = false;
            IsInitialized = false;
            UpdateTime = 5;
            PollTime = 30;
			// Every internal enqueue goes through this reference, so Briefcase.Sender is always
			// stamped before queuing.
			processor = this;
			scheduleLock = new CCriticalSection();
			variableLock = new CCriticalSection();
			eventLock = new CCriticalSection();
			EventComponents = new Dictionary<string, IEventComponent>();
			// Schedule gets a list here while Events and Variables stay null, which makes the
			// first GetInitialized request all three data sets.
			Schedule = new List<ScheduleResponseBody>();
        }
        #endregion

        /// <summary>
        /// Must run before Connect, since Connect does nothing while commUtil is null; the
        /// parameters shadow the properties, hence the this qualifiers.
        /// </summary>
        public void Configure(ushort CommandProcessorId, string IPAddress, string ModuleId, string ModulePassword)
        {
            Id = CommandProcessorId;
            this.IPAddress = IPAddress;
            this.ModuleId = ModuleId;
            this.ModulePassword = ModulePassword;

            commUtil = new PriorityCommUtil<HttpRequest>(this, PRIORITY_COUNT);
            commUtil.AutoInitialize = true;

            // Register Our Main Process
            Registrar.Register(this);
        }

        public void Connect()
		{
		    processDebugMessage("Connecting to: {0}", IPAddress);
		    if (commUtil != null)
		    {
            // The reconnection timer is stopped first so a pending retry does not start the queue
            // a second time.
            commUtil.StopReconnectionTimer();
            commUtil.Start();
			}
		}

		public void Disconnect()
		{
		    // Disconnect forces communication off, which runs reinitialize if it was on; the init
		    // update then sees false, stops the timer and raises the change.
		    if (commUtil != null) commUtil.Stop();
		    if (UpdateTimer != null) UpdateTimer.Stop();
			updateCommunicationChange(false);
			updateInitializationChange();
		}
		
        #region Private Methods    
        /// <summary>
        /// Callback for every async request; replies whose UserState is not a Briefcase are dropped
        /// without calling GoodResponse.
        /// </summary>
        private void OnHttpResponse(ZENLETIX.SimplSharp.Library.Web.Common.HttpResponse response)
        {
			if (response.UserState is Briefcase)
			{
			    Briefcase requestInfo = (Briefcase)response.UserState;
			    processDebugMessage("Received {0} Response: {1} | {2}", requestInfo.RequestType.ToString(), response.Code, response.Data);
				if (response != null)
				{
				    // A heartbeat counts as a good response even when it failed; only the
				    // communicating flag follows response.Success.
				    if (requestInfo.RequestType == ProtocolUtil.RequestType.Heartbeat)
				    {
    					commUtil.GoodResponse();
					    commUtil.ReceivedHeartbeat();
					    updateCommunicationChange(response.Success);
					}
					else
					{
			            // Process our Response
			            processResponse(response);
			            
			            // Send a Good Response Message to the CommUtil
			            commUtil.GoodResponse();
                    }
                    
                    // Update Our current init state
                    updateInitializationChange();
                }
            }
        }
        
		protected void processInitializationChange (bool state)
		{
			if (OnInitializationChange != null) OnInitializationChange (this, new InitializationEventArgs(state.ToCrestronBool()));
		}
		
		protected void updateInitializationChange ()
		{
			// The cast calls the explicit ICommUtil.IsInitialized below, which needs communication
			// plus every component initialized.
			bool currentInitState = ((ICommUtil)this).IsInitialized();
			// Acts only on a change, so events fire once per transition and the timer is not
			// restarted on each reply.
			if (IsInitialized != currentInitState)
			{
				IsInitialized = currentInitState;
				processInitializationChange(currentInitState);
				// When initialization succeeds but no components are registered, the else branch
				// runs and the timer stays stopped.
				if (currentInitState && myComponents != null)
				{
				    foreach (IComponent c in myComponents)
				    {
				        if (c is IRefresh) ((IRefresh)c).Refresh();
				    }
				    StartUpdateTimer();
				}
				else StopUpdateTimer();
			}
		}
		
		protected void processCommunicationChange (bool State)
		{
			if (OnCommunicationChange != null) OnCommunicationChange(this, new CommunicatingEventArgs(State.ToCrestronBool()));
		}
		
		protected void updateCommunicationChange (bool state)
		{
			// Raises the event and reinitializes only on a real change; repeated failed heartbeats
			// reinitialize once.
			if (state != IsCommunicating)
			{
				IsCommunicating = state;
				processCommunicationChange(state);
				if (!state) reinitialize();
			}
		}
		
		/// <summary>
		/// Clears cached server data so the next GetInitialized queries again, and resets each
		/// component; every component must implement IInitialize or the cast throws.
		/// </summary>
		protected void reinitialize()
		{
		    if (Variables != null)
		    {
		        Variables.Clear();
		        Variables = null;
		    }
		    if (Events != null)
		    {
		        Events.Clear();
		        Events = null;
		    }
		    // Schedule is cleared but kept so later replies can AddRange into the same list.
		    if (Schedule != null)
		    {
		        Schedule.Clear();
		    }
		    if (myComponents != null)
		    {
		        foreach (IComponent c in myComponents)
		        {
		            ((IInitialize)c).Reinitialize();
		        }
		    }
		    if (EventComponents != null)
		    {
		        EventComponents.Clear();
		        // Set to null; the next event list reply builds a new dictionary before mapping.
		        EventComponents = null;
		    }
		}
		
		/// <summary>
		/// Parses the reply and branches on the runtime type of the result; a null Briefcase or an
		/// unmatched type leaves all state unchanged.
		/// </summary>
		protected void processResponse(ZENLETIX.SimplSharp.Library.Web.Common.HttpResponse msg)
		{
		    Briefcase briefcase = null;
		    object parsedResponse = ParserUtil.ParseHttpResponse(msg, out briefcase);
		    
		    if (briefcase == null) { return; }
		    
		    // Process our response depending on the type 
		    if (parsedResponse is IsaacResponseResult<VariableInfo>)
		    {
		        // A single variable reply goes to every variable state component whose unique id
		        // equals the result's id.
		        List<IComponent> variableList = myComponents.FindAll(c => { return c is IVariableComponent && c is IVariableState; });
		        if (variableList != null)
		        {
		            foreach (IVariableState var in variableList)
		            {
		                if (var != null && var.GetUniqueId() == ((IsaacResponseResult<VariableInfo>)parsedResponse).Result.GetUniqueId()) var.ProcessVariable(((IsaacResponseResult<VariableInfo>)parsedResponse).Result);
		            }
		        }
		    }
		    else if (parsedResponse is IsaacResponseResult<EventInfo>)
		    {
		        // A single event reply is passed to every event state component without an id
		        // check, then the full event list is fetched again.
		        List<IComponent> eventList = myComponents.FindAll(c => { return c is IEventComponent && c is IEventState; });
		        if (eventList != null)
		        {
		            foreach (IEventState x in eventList)
		            {
		                if (x != null) x.ProcessEvent(((IsaacResponseResult<EventInfo>)parsedResponse).Result);
		            }
		        }
		        
		        // The two-argument Enqueue implemented below queues this at Cmd priority with this
		        // object as sender.
		        processor.Enqueue(this, ProtocolUtil.GetEvents(IPAddress, ModuleId));
		    }
		    else if (parsedResponse is List<VariableInfo>)
		    {
		        Variables = (List<VariableInfo>)parsedResponse;
		        ProcessVariables();
		    }
		    else if (parsedResponse is List<EventInfo>)
		    {
		        if (EventComponents == null)
		        {
		            EventComponents = new Dictionary<string, IEventComponent>();
		        }
		        
		        Events = (List<EventInfo>)parsedResponse;

		        foreach (EventInfo e in Events)
		        {
					// For each event, the first component whose ExternalRef matches is used; an Id
					// already in the dictionary keeps its first component.
					IComponent eventComponent = myComponents.Find(x => { return x is IEventComponent && ((IEventComponent)x).ExternalRef == e.ExternalRef; });
					if (eventComponent is IEventComponent)
					{
					    if (!EventComponents.ContainsKey(e.Id))
					    {
					        EventComponents.Add(e.Id, (IEventComponent)eventComponent);
					    }
					}
		        }

		        ProcessEvents();
		    }
		    else if (parsedResponse is List<IsaacResponseValues<List<ScheduleResponseBody>>>)
		    {
		        List<IsaacResponseValues<List<ScheduleResponseBody>>> values = (List<IsaacResponseValues<List<ScheduleResponseBody>>>)parsedResponse;
		        
		        // The lock is held across the clear and refill so CheckSchedule, which takes the
		        // same lock, never walks a half-filled list.
		        try
		        {
		            scheduleLock.Enter();
		            if (Schedule != null) Schedule.Clear();
		            
		            foreach (IsaacResponseValues<List<ScheduleResponseBody>> r in values)
		            {
		                // Entries with null Values add nothing.
		                if (r.Values != null)
		                {
		                    Schedule.AddRange(r.Values);
		                }
		            }
		        }
		        finally
		        {
		            scheduleLock.Leave();
		        }
		    }
		    else if (parsedResponse is VariableInfo)
		    {
		        if (briefcase.Sender is IVariableState)
		        {
		            IVariableState iVarState = (IVariableState)briefcase.Sender;
		            iVarState.ProcessVariable((VariableInfo)parsedResponse);
		        }
		    }
		    else if (parsedResponse is LogResponseBody)
		    {
		        if (briefcase.Sender is ILogComponent)
		        {
		            ILogComponent logSender = (ILogComponent)briefcase.Sender;
		            logSender.ProcessLogResponse((LogResponseBody)parsedResponse);
		        }
		    }
		    else if (parsedResponse is int)
		    {
		        if (briefcase.RequestType == ProtocolUtil.RequestType.PinAuthentication)
		        {
		            if (briefcase.Sender is GarveLio.ISAAC.CommLib.Components.Interfaces.IPinAuthenticationComponent)
		            {
		                GarveLio.ISAAC.CommLib.Components.Interfaces.IPinAuthenticationComponent auth = (GarveLio.ISAAC.CommLib.Components.Interfaces.IPinAuthenticationComponent)briefcase.Sender;
		                auth.ProcessAuthenticationResponse((int)parsedResponse);
		            }
		        }
		    }
		}
		
		protected void processDebugMessage (string format, params object[] args)
		{
			processDebugMessage(string.Format(format, args));
		}
        protected void processDebugMessage (string msg)
		{
			// Id is appended with no separator: Id 2 and message "x" give
			// "GarveLio.ISAAC.CommLib2[ x ]" plus a newline.
			string debugMessage = string.Format("GarveLio.ISAAC.CommLib{0}[ {1} ]\n", Id, msg);
			if (OnDebugMessage != null) OnDebugMessage(this, new DebugEventArgs(debugMessage));
		}
		#endregion
		
		#region Process Responses
		/// <summary>
		/// Matches each variable state component to the cached Variables by unique id; components
		/// with no match are left alone, and any exception is printed to the console.
		/// </summary>
		private void ProcessVariables()
		{
		    try
		    {
            List<IComponent> variableComponentList = myComponents.FindAll(c => { return c is IVariableComponent && c is IVariableState; });
            if (variableComponentList != null)
            {
                foreach (IVariableState myComponent in variableComponentList)
                {
                    string name = myComponent.GetUniqueId();
                    VariableInfo var = Variables.Find(x => { return x.GetUniqueId() == name; });
                    if (var != null)
                    {
                        myComponent.ProcessVariable(var);
                    }
                }
            }
            }
            catch (Exception e)
            {
                CrestronConsole.PrintLine("ProcessVariables Exception: {0}", e);
            }
		}
		
		/// <summary>
		/// Walks the mapped event components and gives each the event from Events with the same
		/// ExternalRef, if the component also implements IEventState.
		/// </summary>
		private void ProcessEvents()
		{
			foreach (KeyValuePair<string, IEventComponent> item in EventComponents)
			{
				EventInfo info = Events.Find(x => { return x.ExternalRef == item.Value.ExternalRef; });
				if ((info != null) && (item.Value is IEventState)) ((IEventState)item.Value).ProcessEvent(info);
			}
		}
		#endregion
		
		#region Push Variable Updates
		/// <summary>
		/// Sends each variable component whose IsUpdated returns false to the server, then queues a
		/// read of the same variable so the reply updates it.
		/// </summary>
		private void PushVariableUpdates()
		{
		    List<IComponent> outComponents = myComponents.FindAll(c => { return c is IVariableComponent; });
		    if (outComponents != null)
		    {
		        foreach (IVariableComponent iMyComponent in outComponents)
		        {
		            if (!iMyComponent.IsUpdated())
		            {
	                    string val = string.Empty;
                        // Digital values above zero become "true" and the rest "false"; analog
                        // values become their decimal text.
                        if (iMyComponent is DigitalVariableComponent) val = ((DigitalVariableComponent)iMyComponent).ProcessValue() > 0 ? "true" : "false";
	                    else if (iMyComponent is AnalogVariableComponent) val = ((AnalogVariableComponent)iMyComponent).ProcessValue().ToString();
                        else if (iMyComponent is SerialVariableComponent) val = ((SerialVariableComponent)iMyComponent).ProcessValue();

		                // An empty value, including one from a component not of the three types,
		                // is never sent.
		                if (!string .IsNullOrEmpty(val))
		                {
		                    processor.Enqueue(iMyComponent, ProtocolUtil.UpdateVariable(IPAddress, iMyComponent.VariableId, val), QueuePriorities.Cmd);
		                    // NOTE : Must enqueue a get so that the internal values are properly updated.
		                    // NOTE : Following commands are updated by response of get.
		                    processor.Enqueue(iMyComponent, ProtocolUtil.GetVariable(IPAddress, iMyComponent.VariableId), QueuePriorities.Cmd);
		                }
		            }
		        }
		    }
		}
		#endregion

		#region Schedule Check
		/// <summary>
		/// Fires an event component once its mapped schedule entry has started; for example,
		/// StartTime 10:00 with LastTriggeredTime 09:00 triggers at any time from 10:00 on.
		/// </summary>
		private void CheckSchedule()
		{
		    try
		    {
		        scheduleLock.Enter();
		        // Runs only while initialized, with a schedule and at least one mapped event
		        // component; exceptions inside are swallowed and the lock is still released.
		        if (IsInitialized && Schedule != null && EventComponents.Count > 0)
		        {
 		            foreach (ScheduleResponseBody r in Schedule)
		            {
		                if (EventComponents.ContainsKey(r.ItemId))
		                {
		                    if (EventComponents[r.ItemId] != null)
		                    {
		                        IEventComponent eventComponent = EventComponents[r.ItemId];
		                        // The LastTriggeredTime check keeps a start time from firing again
		                        // on later ticks, provided the component records the trigger.
		                        if ((r.StartTime <= DateTime.Now) && (eventComponent.LastTriggeredTime < r.StartTime))
		                        {
		                            eventComponent.TriggerEvent();
		                        }
		                    }
		                }
		            }
		        }
		    }
		    catch
		    {
		    }
		    finally
		    {
		        scheduleLock.Leave();
		    }
		}
		#endregion
		
		/// <summary>
		/// Refreshes variables and schedule but not events, and only when every queue is empty, so
		/// polls never pile up behind other traffic.
		/// </summary>
		private void Poll()
		{
		    if (commUtil.QueueSize() == 0)
		    {
		        processor.Enqueue(this, ProtocolUtil.GetVariables(IPAddress, ModuleId), QueuePriorities.Query);
		        processor.Enqueue(this, ProtocolUtil.GetSchedule(IPAddress, ModuleId), QueuePriorities.Query);
		    }
		}
		
		#region CTimer Events
		
		/// <summary>
		/// Runs about once a second: schedule every tick, pushes and polls only on seconds
		/// divisible by UpdateTime or PollTime.
		/// </summary>
		private void OnElapsedUpdateTimer(object sender)
		{
		    CheckSchedule();
		    if ((DateTime.Now.Second) % UpdateTime == 0)
		    {
		        PushVariableUpdates();
		    }
		    // Polling also requires an empty Query queue here, and Poll itself then needs all
		    // queues empty.
		    if ((DateTime.Now.Second) % PollTime == 0 && commUtil.QueueSize(Convert.ToUInt16(QueuePriorities.Query)) == 0) Poll();
		    
		    // Reset our timer but check to make sure we're still initialized first
		    if (IsInitialized) ResetUpdateTimer();
		}
		
		/// <summary>
		/// Creates a timer only when none exists, so repeated starts never stack timers; CTimer
		/// with only a due time fires once after 1000 ms.
		/// </summary>
		private void StartUpdateTimer()
		{
		    if (UpdateTimer == null)
		    {
		        UpdateTimer = new CTimer(OnElapsedUpdateTimer, 1000);
		    }
		}
		
		/// <summary>
		/// Stops and disposes the timer and clears the field so StartUpdateTimer can make a new
		/// one.
		/// </summary>
		private void StopUpdateTimer()
		{
			if (UpdateTimer != null)
			{
			    UpdateTimer.Stop();
			    UpdateTimer.Dispose();
			    UpdateTimer = null;
			}
		}
		
		private void ResetUpdateTimer()
		{
		    StopUpdateTimer();
		    StartUpdateTimer();
		}
		#endregion

		#region ICommUtil Implementation
		/// <summary>
		/// Sends asynchronously; the reply comes back through OnHttpResponse with the same
		/// Briefcase as UserState.
		/// </summary>
		void ICommUtil<HttpRequest>.SendMessage(HttpRequest msg)
        {
			// NOTE many times, the user state is a briefcase for keeping track
			if (msg.UserState is Briefcase)
				processDebugMessage(string.Format("SendMessage {0} : {1}", ((Briefcase)msg.UserState).RequestType, msg.Content));
            HttpRequestUtil.PerformRequestAsync(msg, OnHttpResponse);
        }
        
        void ICommUtil.FailedResponse()
        {
            processDebugMessage("FailedResponse!!!");
        }

        int ICommUtil.GetHeartbeatTime()
        {
            return 1000;
        }

        /// <summary>
        /// With nothing cached, queues variable, event and schedule queries; once data exists it
        /// reapplies variables and asks each component to finish its own initialization.
        /// </summary>
        void ICommUtil.GetInitialized()
        {
            processDebugMessage("GetInitialized!!!");
            if (Variables == null && Events == null)
			{
                processor.Enqueue(this, ProtocolUtil.GetVariables(IPAddress, ModuleId), QueuePriorities.Query);
                processor.Enqueue(this, ProtocolUtil.GetEvents(IPAddress, ModuleId), QueuePriorities.Query);
                processor.Enqueue(this, ProtocolUtil.GetSchedule(IPAddress, ModuleId), QueuePriorities.Query);
            }
            else if (myComponents != null)
            {
                ProcessVariables();
                foreach (IComponent item in myComponents)
                {
                    item.GetInitialized();
                }
            }
        }

        int ICommUtil.GetResponseTime()
        {
            return 5000;
        }

        /// <summary>
        /// True only while communicating and, when components are registered, every one reports
        /// initialized; with no component list it is true whenever communicating.
        /// </summary>
        bool ICommUtil.IsInitialized()
        {
			if (IsCommunicating)
			{
                if (myComponents != null)
                {
                    foreach (IComponent c in myComponents)
                    {
                        if (!((IInitialize)c).IsInitialized())
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Disconnect clears state and raises events before Connect restarts the queue.
        /// </summary>
        void ICommUtil.Reconnect()
        {
            Disconnect();
            Connect();
        }

        void ICommUtil.SendHeartbeat()
        {
    		// A heartbeat is queued only when the queue is empty, at Query priority.
    		if (commUtil.QueueSize() == 0)
    		{
    		    HttpRequest getInitial = ProtocolUtil.BuildHeartbeat(IPAddress, ModuleId);
    		    processor.Enqueue(this, getInitial, QueuePriorities.Query);
    		}
        }

        void ICommUtil.SendTrace(string msg)
        {
        }

        void ICommUtil.Strikeout()
        {
            processDebugMessage("Strikeout!!!");
        }
		#endregion
		
		#region Isaac Processor Implementation
        /// <summary>
        /// Stamps the sender into the Briefcase so processResponse can route the reply; requests
        /// with a null sender or no Briefcase are dropped.
        /// </summary>
        void IIsaacProcessor.Enqueue(object sender, HttpRequest request, IsaacQueuePriority priority)
        {
            if (sender != null && request.UserState is Briefcase)
            {
                Briefcase briefcase = (Briefcase)request.UserState;
                briefcase.Sender = sender;
                commUtil.Enqueue(request, (ushort)priority);
            }
        }
		
	    /// <summary>
	    /// Only Cmd and Query are mapped; any other priority drops the request.
	    /// </summary>
	    void IProcessor<HttpRequest>.Enqueue(object sender, HttpRequest request, QueuePriorities priority)
		{
			switch (priority)
			{
			    case QueuePriorities.Cmd: processor.Enqueue(sender, request, IsaacQueuePriority.Cmd); break;
			    case QueuePriorities.Query: processor.Enqueue(sender, request, IsaacQueuePriority.Query); break;
		    }
		}
		
	    void IProcessor<HttpRequest>.Enqueue(object sender, HttpRequest request)
		{
		    processor.Enqueue(sender, request, IsaacQueuePriority.Cmd);
		}
		#endregion
		
		#region ZENLETIX Library Main Process Implementation
		/// <summary>
		/// The debug type is not used; all messages go through processDebugMessage.
		/// </summary>
		void IProcessor.DebugMessage(DebugTypes Type, string format, params object[] args)
        {
            processDebugMessage(format, args);
        }
        void IProcessor.DebugMessage(DebugTypes Type, string msg)
        {
            processDebugMessage(msg);
        }
        /// <summary>
        /// Called once the Registrar has its component list; each component is given this processor
        /// before Ready is set and OnReadyState raised.
        /// </summary>
        void IProcessor.RegistrationFinished()
        {
            myComponents = Registrar.GetMyComponents(this);
            if (myComponents != null)
            {
                processDebugMessage("Registration Finished: {0}", myComponents.Count);
                foreach (IComponent c in myComponents)
                {
                    c.UpdateMainProcess(this);
                }
                Ready = true;
                if (OnReadyState != null) OnReadyState(this, new EventArgs());
            }
        }
		#endregion
		
		#region Basic SIMPL# Classes
		void IDisposable.Dispose()
		{
		    try
		    {
    			// The timer is stopped first so no tick runs against the collections being cleared
    			// below.
    			StopUpdateTimer();
    			if (commUtil != null)
    			{
    			    commUtil.Dispose();
    			    commUtil = null;
    			}
    			
    			if (myComponents != null)
    			{
    			    foreach (IComponent c in myComponents)
    			    {
    			        if (c is IDisposable)
    			        {
    			            ((IDisposable)c).Dispose();
    			        }
    			    }
    			    myComponents.Clear();
    			    myComponents = null;
    			}
    			
    			if (Variables != null)
    			{
    			    Variables.Clear();
    			    Variables = null;
    			}
    			
    			if (EventComponents != null)
    			{
    			    EventComponents.Clear();
    			    EventComponents = null;
    			}
    			
    			if (Schedule != null)
    			{
    			    Schedule.Clear();
    			    Schedule = null;
    			}
    			
    			// Setting the events to null removes every subscriber, so nothing is raised after
    			// disposal.
    			OnInitializationChange = null;
    			OnCommunicationChange = null;
    			OnDebugMessage = null;
			    OnReadyState = null;
			}
			catch (Exception e)
		    {
		        // Any exception during teardown is logged instead of thrown.
		        ErrorLog.Exception("GarveLio.Isaac.CommandProcessor.Dispose: ", e);
		    }
		    
		}
		#endregion
    }
}
