/*
 * Represents one Isaac event as a component: Configure stores its identifying strings, adds its
 * state to the initialization check and registers it with the Registrar. UpdateMainProcess
 * supplies the IIsaacProcessor, and GetInitialized then enqueues a create-event request on it
 * while the component is not yet initialized. Incoming EventInfo goes through ProcessEvent into
 * EventComponentState, whose OnProcessUpdate callback rechecks every entry in States and raises
 * OnInitializationChange only when the result flips. TriggerEvent separately raises OnEventTrigger
 * to subscribers.
 */
using Crestron.SimplSharp;                          				// For Basic SIMPL# Classes
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZENLETIX.SimplSharp.Library.Components;
using ZENLETIX.SimplSharp.Library.Components.Registration;
using ZENLETIX.SimplSharp.Library.Components.States;
using ZENLETIX.SimplSharp.Library.IO.Utilities;

using GarveLio.ISAAC.CommLib.ComponentStates;
using GarveLio.ISAAC.CommLib.Events;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Web.Http;
using ZENLETIX.SimplSharp.Library.Web.Common;
using GarveLio.ISAAC.CommLib.IsaacSupport;
using GarveLio.ISAAC.CommLib.Models.Bodies;

namespace GarveLio.ISAAC.CommLib.Components
{
    public class EventComponent : IComponent<HttpRequest, HttpResponse>, IEventComponent, IEventState, IRefresh, IDisposable
    {

        /// <summary>
        /// System Intialized Event
        /// </summary>
        private InitializationEventHandler handler;
        /// <summary>
        /// Synchronized accessors lock on this instance, so adding and removing handlers from
        /// different threads cannot lose a subscription.
        /// </summary>
        public event InitializationEventHandler OnInitializationChange
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { handler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { handler -= value; }
        }


        private EventHandler eventHandler;
        /// <summary>
        /// Uses the same locking pattern; handlers run when TriggerEvent is called.
        /// </summary>
        public event EventHandler OnEventTrigger
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { eventHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { eventHandler -= value; }
        }

        /// <summary>
        /// Returns null until the state reports initialized, so State.State is never read before
        /// then.
        /// </summary>
        public string EventId { 
            get 
            { 
                if ( State.IsInitialized() )
                    return State.State.Id;

                return null;
            }
        }
        public string ExternalRef { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Starts at construction time and changes only when a trigger reached at least one
        /// subscriber.
        /// </summary>
        public DateTime LastTriggeredTime { get; private set; }

        protected bool Ready = false;
        /// <summary>
        /// Set only through UpdateMainProcess; while it is null, GetInitialized sends nothing and
        /// Processor returns null.
        /// </summary>
        protected IIsaacProcessor listener = null;
        /// <summary>
        /// Holds the last reported initialization result; it starts false, so the first check that
        /// finds every state initialized raises OnInitializationChange with true.
        /// </summary>
        protected bool IsInitialized = false;

        protected EventComponentState State = null;
        /// <summary>
        /// Every entry must report initialized for the component to count as initialized; Configure
        /// adds State here.
        /// </summary>
        protected List<IComponentState> States = null;

        public EventComponent()
        {
            State = new EventComponentState();
            States = new List<IComponentState>();

            // Subscribing in the constructor means state updates recheck initialization even
            // before Configure runs.
            State.OnProcessUpdate += State_OnProcessUpdate;
          
            this.LastTriggeredTime = DateTime.Now;
        }

        #region Public Methods

        /// <summary>
        /// A second call adds State to States again and registers the component again.
        /// </summary>
        public void Configure(ushort CommandProcessorId, string ExternalRef, string DisplayName, string Description )
        {
            this.CommandProcessorId = CommandProcessorId;

            this.DisplayName = DisplayName;
            this.Description = Description;

            this.ExternalRef = ExternalRef;

            // Before this line States is empty, and the IInitialize check returns true because its
            // loop never runs.
            States.Add( this.State );

            this.Id = Registrar.GetNextComponentId(this);
            Registrar.Register(this);

            this.Ready = true;
        }

        public void TriggerEvent()
        {
            // Copying the delegate to a local keeps a handler removed on another thread from
            // nulling it between the check and the call.
            EventHandler trigger = this.eventHandler;
            if (trigger != null)
            {
                //Invoke the event
                trigger(this, new EventArgs());
                // The time is taken after all handlers return and is left unchanged when nobody is
                // subscribed.
                this.LastTriggeredTime = DateTime.Now;
            }
        }

        #endregion




        #region Private Methods

         /// <summary>
         /// The bool passes through ToCrestronBool before being wrapped in the event arguments.
         /// </summary>
         private void processIntializationChange(bool state)
        {
            //Invoke the event
            InitializationEventHandler initialization = this.handler;
            if (initialization != null) 
                initialization(this, new InitializationEventArgs(CrestronSimplPlusHelper.ToCrestronBool(state)));
        }

        /// <summary>
        /// Example: the field is false and all states become initialized, so bCurrent is true, the
        /// field is set and the event fires with true; a later update that still finds true raises
        /// nothing.
        /// </summary>
        private void updateInitializationChange()
        {
            //Get current State
            bool bCurrent = ((IInitialize)this).IsInitialized();

            //If state has changed, process it
            if (IsInitialized != bCurrent)
            {
                // Storing the new value before raising means a recheck started from a handler sees
                // no change and does not raise again.
                IsInitialized = bCurrent;

                processIntializationChange(bCurrent);
            }
        }

        private void CreateEvent()
        {
            // Builds the request from the processor's IPAddress and ModuleId plus the configured
            // strings, and passes this component along with it.
            this.listener.Enqueue(this, ProtocolUtil.CreateEvent(listener.IPAddress, listener.ModuleId, ExternalRef, DisplayName, Description ));
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Any state update triggers a recheck; the arguments are not inspected.
        /// </summary>
        void State_OnProcessUpdate(object sender, EventEventArgs args)
        {
            updateInitializationChange();
        }

        #endregion



        #region IComponent<HttpRequest, HttpResponse> Members

        public ushort Id { get; private set; }
        public ushort CommandProcessorId { get; private set; }

        IProcessor<HttpRequest> IComponent<HttpRequest, HttpResponse>.Processor
        {
            get 
            {
                return this.listener;
            }
        }

        void IComponent<HttpRequest, HttpResponse>.ProcessSubscription(HttpResponse response)
        {
        }

        void IResponseHandler<HttpRequest, HttpResponse>.ProcessResponse(HttpResponse response, HttpRequest request)
        {
        }


        #endregion

        #region IComponent Members
        /// <summary>
        /// Once every state is initialized, further calls send no request.
        /// </summary>
        void IComponent.GetInitialized()
        {
            //if the entire system is not intialized and we are configured
            if (((IInitialize)this).IsInitialized() == false && this.listener != null)
            {
                //Create basic event
                CreateEvent();
            }
        }

        /// <summary>
        /// A processor of any other type is ignored, and the current listener stays as it was.
        /// </summary>
        void IComponent.UpdateMainProcess(IProcessor processor)
        {
            //Only accept an Isaac processor
            if (processor is IIsaacProcessor)
                this.listener = (IIsaacProcessor)processor;
        }

        #endregion

        #region IInitialize Members


        /// <summary>
        /// Stops at the first uninitialized state.
        /// </summary>
        bool IInitialize.IsInitialized()
        {
            //Go through all states and make sure they are inintialized
            foreach (IComponentState state in this.States)
                if (state.IsInitialized() == false)
                    return false;

            //looks like it is
            return true;
        }

        /// <summary>
        /// States are reset first, then Refresh runs, then the recheck, so a drop to uninitialized
        /// raises OnInitializationChange with false.
        /// </summary>
        void IInitialize.Reinitialize()
        {
            //go through all states and reinit them
            foreach (IComponentState state in this.States)
                state.Reinitialize();

            ((IRefresh)this).Refresh();

            //Recheck initialization
            updateInitializationChange();
        }

        #endregion

        #region ICompoentIdentification Members


        /// <summary>
        /// Returns ExternalRef rather than Id, so it is null until Configure sets it.
        /// </summary>
        public string GetUniqueId()
        {
            return this.ExternalRef;
        }

        #endregion

        #region IEventState Members

        /// <summary>
        /// A null event is ignored, and after Dispose the null State drops every update.
        /// </summary>
        public void ProcessEvent(EventInfo e)
        {
            if (e != null)
            {
                //Process Event
                if( this.State != null ) this.State.UpdateState(e);
            }
        }

        #endregion

        #region IRefresh Members
        
        void IRefresh.Refresh()
        {
           
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unregisters first, then clears both handler lists and the processor; unhooking
        /// OnProcessUpdate before nulling State stops state updates from calling back. Any
        /// exception is logged rather than thrown.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                Registrar.UnRegister(this);

                if (handler != null)
                    handler = null;

                if (this.eventHandler != null)
                    this.eventHandler = null;

                if (this.listener != null)
                    this.listener = null;

                if (this.State != null)
                {
                    this.State.OnProcessUpdate -= State_OnProcessUpdate;
                    this.State = null;
                }

                this.Ready = false;
            }
            catch (Exception e)
            {
                ErrorLog.Exception("GarveLio.Isaac.EventComponent.Dispose: ", e);
            }
        }

        #endregion
    }
}
