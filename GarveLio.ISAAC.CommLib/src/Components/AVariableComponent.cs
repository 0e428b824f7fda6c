/*
 * An abstract base that ties one VariableComponentState to a processor and turns state updates
 * into value-change and initialization events. Configure stores the identity, adds State to
 * States, takes an Id from Registrar and registers the component. UpdateMainProcess supplies the
 * processor, after which GetInitialized asks the subclass to CreateVariable while the component is
 * still uninitialized. Incoming VariableInfo flows through ProcessVariable into State. The handler
 * for State's OnProcessUpdate raises OnValueChange and then re-evaluates initialization, and
 * OnInitializationChange fires only on a transition. Dispose unregisters the component and
 * detaches its handlers and processor.
 */
using System;
using System.Collections.Generic;
using ZENLETIX.SimplSharp.Library.Components;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Components.Registration;
using ZENLETIX.SimplSharp.Library.Components.States;
using ZENLETIX.SimplSharp.Library.IO.Utilities;
using ZENLETIX.SimplSharp.Library.Web.Common;
using ZENLETIX.SimplSharp.Library.Web.Http;

using GarveLio.ISAAC.CommLib;
using GarveLio.ISAAC.CommLib.ComponentStates;
using GarveLio.ISAAC.CommLib.Events;
using GarveLio.ISAAC.CommLib.IsaacSupport;
using GarveLio.ISAAC.CommLib.Models.Bodies;
using GarveLio.ISAAC.CommLib.ProtocolSupport;

namespace GarveLio.ISAAC.CommLib.Components
{
    public abstract class AVariableComponent<T, I> : IVariableComponent<T>, IVariableComponent, IComponent<HttpRequest, HttpResponse>, IResponseHandler<HttpRequest, HttpResponse>, IComponent, IInitialize, IRefresh, IVariableState, IDisposable
    {
        #region Events
        public event InitializationEventHandler OnInitializationChange;
        public event System.EventHandler OnValueChange;

        #endregion Events

        #region Properties

        /// <summary>
        /// Yields 0 until State reports itself initialized, so 0 also means no variable id is known
        /// yet.
        /// </summary>
        public int VariableId
        {
            get
            {
                if (State.IsInitialized())
                    return State.State.Id;
                return 0;
            } 
        }

        /// <summary>
        /// Null until initialized; subclasses convert this raw text into CurrentValue.
        /// </summary>
        protected string LastValue
        {
            get
            {
                if (State.IsInitialized())
                    return State.State.LastValue;
                return null;
            }
        }

        public string DisplayName { get; private set; }

        public string ExternalRef { get; private set; }

        public string Description { get; private set; }

        public abstract T CurrentValue { get; }

        protected I InputValue { get; set; }
        #endregion Properties

        #region Variables

        protected bool Ready = false;
        protected IIsaacProcessor listener = null;

        /// <summary>
        /// Holds the last initialization state that was reported, so OnInitializationChange fires
        /// only when this value flips.
        /// </summary>
        protected bool IsInitialized = false;
        protected VariableComponentState State = null;
        /// <summary>
        /// Read by IInitialize.IsInitialized and Reinitialize. It is filled only in Configure, so
        /// before Configure the list is empty and the component counts as initialized.
        /// </summary>
        protected List<IComponentState> States = null;

        #endregion Variables

        #region Constructors
        public AVariableComponent()
        {
            State = new VariableComponentState();
            // Subscribing in the constructor routes every accepted state change into OnValueChange
            // and the initialization check.
            State.OnProcessUpdate += State_OnProcessUpdate;

            States = new List<IComponentState>();
        }

        #endregion Constructors

        #region Methods

        public void Configure(ushort CommandProcessorId, string ExternalRef, string DisplayName, string Description)
        {
            this.CommandProcessorId = CommandProcessorId;
            this.DisplayName = DisplayName;
            this.Description = Description;
            this.ExternalRef = ExternalRef;

            // Each call appends State, so States holds it once for every call to Configure.
            States.Add(State);

            // The Id is assigned before Register so the registration sees the final Id.
            this.Id = Registrar.GetNextComponentId(this);
            Registrar.Register(this);

            Ready = true;
        }
        public abstract void UpdateValue(T value);
        protected abstract void CreateVariable();
        public abstract bool IsUpdated();
        public abstract T ProcessValue();

        #endregion Methods

        private void processIntializationChange(bool state)
        {
            if (OnInitializationChange != null)
                OnInitializationChange.Invoke(this, new InitializationEventArgs(CrestronSimplPlusHelper.ToCrestronBool(state)));
        }

        private void updateInitializationChange()
        {
            // The cast reaches the explicit IInitialize implementation, which checks every entry
            // in States.
            var currentState = (this as IInitialize).IsInitialized();

            // A repeated state raises nothing. Going from false to true, or from true to false,
            // updates the field and raises the event.
            if (IsInitialized != currentState)
            {
                IsInitialized = currentState;
                processIntializationChange(currentState);
            }
        }

        #region Events

        private void State_OnProcessUpdate(object sender, VariableEventArgs args)
        {
            // Value listeners run before the initialization check, so they can see a new value
            // before the initialized event arrives.
            if (OnValueChange != null)
            {
                OnValueChange(this, new System.EventArgs());
            }

            updateInitializationChange();
        }

        #endregion Events

        #region IComponent Members - Implicit

        public ushort Id { get; private set; }

        public ushort CommandProcessorId { get; private set; }

        #endregion IComponent Members - Implicit

        #region IComponent Members - Explicit

        IProcessor<HttpRequest> IComponent<HttpRequest, HttpResponse>.Processor
        {
            get { return this.listener; }
        }

        void IComponent<HttpRequest, HttpResponse>.ProcessSubscription(HttpResponse response) {}
        void IResponseHandler<HttpRequest, HttpResponse>.ProcessResponse(HttpResponse response, HttpRequest request) {}

        void IComponent.GetInitialized()
        {
            // Nothing happens until UpdateMainProcess has set a processor, or once every state is
            // already initialized.
            if (!(this as IInitialize).IsInitialized() && this.listener != null)
            {
                this.CreateVariable();
            }
        }

        void IComponent.UpdateMainProcess(IProcessor processor)
        {
            // A processor that is not an IIsaacProcessor is ignored and the previous listener is
            // kept.
            if (processor is IIsaacProcessor)
                this.listener = (IIsaacProcessor)processor;
        }

        bool IInitialize.IsInitialized()
        {
            // Stops at the first uninitialized state; every entry must be initialized for a true
            // result.
            foreach (var state in States)
            {
                if (!state.IsInitialized())
                    return false;
            }

            return true;
        }

        void IInitialize.Reinitialize()
        {
            // Resets every state first; the refresh and the initialization check then run against
            // the reset states.
            foreach (var state in States)
            {
                state.Reinitialize();
            }

            (this as IRefresh).Refresh();
            updateInitializationChange();
        }

        #endregion IComponent Members - Explicit

        #region IId Members - Explicit

        public string GetUniqueId()
        {
            // Returns ExternalRef, which stays null until Configure has run.
            return ExternalRef;
        }

        #endregion IId Members - Explicit

        #region IIsaacVariableComponent Members
        public void ProcessVariable(VariableInfo v)
        {
            // Null input is ignored. Otherwise State decides whether the value differs and whether
            // events fire.
            if (v != null)
            {
                if (State != null)
                    State.UpdateState(v);
            }
        }
        #endregion IIsaacVariableComponent Members

        #region IRefresh
        void IRefresh.Refresh()
        {
            if (OnValueChange != null)
                OnValueChange(this, new System.EventArgs());
        }

        #endregion IRefresh

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            try
            {
                // Unregistering comes first so Registrar drops the component before its handlers
                // and processor are cleared.
                Registrar.UnRegister(this);
                if (OnInitializationChange != null)
                    OnInitializationChange = null;
                if (OnValueChange != null)
                    OnValueChange = null;

                if (listener != null)
                    listener = null;

                //Unregister any current events.
                if (State != null)
                {
                    // Detaching the handler before dropping State keeps State from calling back
                    // into this component.
                    State.OnProcessUpdate -= State_OnProcessUpdate;
                    State = null;
                }

                Ready = false;
            }
            catch (System.Exception ex)
            {
                // Any exception during teardown is logged rather than rethrown, and the steps
                // after the failing one are skipped.
                Crestron.SimplSharp.ErrorLog.Exception("GarveLio.Isaac.AVariableComponent.Dispose: ", ex);
            }
        }

        #endregion IDisposable Members
    }
}
