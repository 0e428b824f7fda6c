/*
 * Sends text log entries to the server through a shared ISAAC processor once the component counts
 * as initialized. Configure must run first: it stores the processor id, log key, severity and
 * tags, and registers the component with the Registrar to obtain its Id. The processor arrives
 * separately through UpdateMainProcess, and GetInitialized, Reinitialize and Refresh set the
 * initialized flag and raise OnInitializationChange. SubmitLog builds a log request and queues it
 * at log priority, and ProcessLogResponse raises OnLogSuccess for each response passed to it.
 * Dispose unregisters the component and drops its event handlers and processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Crestron.SimplSharp;
using ZENLETIX.SimplSharp.Library.Components;
using ZENLETIX.SimplSharp.Library.Components.Common;
using ZENLETIX.SimplSharp.Library.Components.EventArguments;
using ZENLETIX.SimplSharp.Library.Components.Registration;
using ZENLETIX.SimplSharp.Library.IO.Utilities;
using ZENLETIX.SimplSharp.Library.Web.Common;
using ZENLETIX.SimplSharp.Library.Web.Http;
using GarveLio.ISAAC.CommLib.Events;
using GarveLio.ISAAC.CommLib.Models.Bodies;
using GarveLio.ISAAC.CommLib.ProtocolSupport;
using GarveLio.ISAAC.CommLib.IsaacSupport;

namespace GarveLio.ISAAC.CommLib.Components
{
    public class LogComponent : IComponent<HttpRequest, HttpResponse>, IResponseHandler<HttpRequest, HttpResponse>, ZENLETIX.SimplSharp.Library.Components.Common.IComponent, IInitialize, ILogComponent, IRefresh, IDisposable
    {
        #region Event Management

        public event InitializationEventHandler OnInitializationChange;
        public event EventHandler OnLogSuccess;
        public event EventHandler OnLogFailure;

        #endregion

        #region Properties

        public string LogKey { get; private set; }

        public LogTypes LogSeverity { get; private set; }

        public List<string> LogTags { get; private set; }

        public ushort Id { get; private set; }

        public ushort CommandProcessorId { get; private set; }

        #endregion

        #region Fields

        protected bool Ready = false;
        /// <summary>
        /// Supplies the address and module id for requests and owns the send queue; null until
        /// UpdateMainProcess hands over an IIsaacProcessor, and null again after Dispose.
        /// </summary>
        protected IIsaacProcessor listener = null;
        /// <summary>
        /// Gates SubmitLog; it changes only through processInitializationChange or
        /// updateInitializationChange.
        /// </summary>
        protected bool IsInitialized = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public LogComponent()
        {
        }

        #endregion

        #region Class Declarations

        /// <summary>
        /// Must be called before any logging; the numeric Severity maps onto LogTypes by value, and
        /// the comma-separated tag text becomes a list that may be null.
        /// </summary>
        public void Configure(ushort CommandProcessorId, string LogKey, ushort Severity, string LogTags)
        {
            this.CommandProcessorId = CommandProcessorId;
            this.LogKey = LogKey;
            this.LogSeverity = (LogTypes)Severity;
            this.LogTags = buildLogTagList(LogTags);

            // The id is taken before registering, so the Registrar already sees the component with
            // its Id set.
            Id  = Registrar.GetNextComponentId(this);
            Registrar.Register(this);

            Ready = true;
        }

        public void SubmitLog(string value)
        {
            // Null or empty text is dropped silently, as is any text submitted before
            // initialization; by then listener must be set, since its IPAddress and ModuleId are
            // read directly.
            if (!string.IsNullOrEmpty(value) && this.IsInitialized)
            {
                var request = ProtocolUtil.BuildLogEntry(this.listener.IPAddress, this.listener.ModuleId, LogKey, value, LogSeverity, LogTags);
                // The entry is queued rather than sent immediately, so the processor decides when
                // it goes out relative to other traffic.
                this.listener.Enqueue(this, request, IsaacQueuePriority.Log);
            }
        }

        /// <summary>
        /// Stores the state and notifies subscribers on every call, even when the state has not
        /// changed.
        /// </summary>
        private void processInitializationChange(bool state)
        {
            IsInitialized = state;

            if(OnInitializationChange != null)
                OnInitializationChange(this, new InitializationEventArgs(state.ToCrestronBool()));

        }

        private void updateInitializationChange()
        {
            bool isInit = ((IInitialize)this).IsInitialized();
            if (IsInitialized != isInit)
            {
                this.IsInitialized = isInit;
                this.processInitializationChange(isInit);            
            }
        }

        /// <summary>
        /// Splits on commas without trimming, so "a,b" gives ["a","b"], "a, b," gives ["a","
        /// b",""], a single "a" gives ["a"], and null or empty text gives null.
        /// </summary>
        private List<string> buildLogTagList(string str)
        {
            try
            { 
                if (!string.IsNullOrEmpty(str))
                {
                    var strArray = new List<string>();

                    if (str.Contains(","))
                    {
                        return str.Split(',').ToList();
                    }

                    strArray.Add(str);
                    return strArray;
                }
                return null;
            }
            catch(Exception e)
            {
                ErrorLog.Exception("GarveLio.ISAAC.CommLib.Components.LogComponent.buildLogTagList().Exception", e);
                return null;
            }
        }

        /// <summary>
        /// The response body is not inspected; every call raises OnLogSuccess.
        /// </summary>
        public void ProcessLogResponse(LogResponseBody response)
        {
            if (OnLogSuccess != null)
                OnLogSuccess(this, new EventArgs());
        }

        #endregion

        #region IComponent Inplementation
   
        /// <summary>
        /// Returns the processor set by UpdateMainProcess, or null before that and after Dispose.
        /// </summary>
        IProcessor<HttpRequest> IComponent<HttpRequest, HttpResponse>.Processor
        {
            get { return this.listener; }
        }

        void IComponent<HttpRequest, HttpResponse>.ProcessSubscription(HttpResponse response)
        {
        }

        void IResponseHandler<HttpRequest, HttpResponse>.ProcessResponse(HttpResponse response, HttpRequest request)
        {
        }

        /// <summary>
        /// Marks the component initialized without consulting the processor's own state.
        /// </summary>
        void ZENLETIX.SimplSharp.Library.Components.Common.IComponent.GetInitialized()
        {
            this.processInitializationChange(true);
        }

        void ZENLETIX.SimplSharp.Library.Components.Common.IComponent.UpdateMainProcess(IProcessor processor)
        {
            // Processors of any other type are ignored, leaving the current listener in place.
            if (processor is IIsaacProcessor)
                this.listener = (IIsaacProcessor) processor;
        }

        #endregion


        #region IInitialize Implementation
        

        bool ZENLETIX.SimplSharp.Library.Components.Common.IInitialize.IsInitialized()
        {
            return this.IsInitialized;
        }

        void ZENLETIX.SimplSharp.Library.Components.Common.IInitialize.Reinitialize()
        {
            this.processInitializationChange(true);
        }
        #endregion

        #region IRefresh Implementation

        void IRefresh.Refresh()
        {
            // Copies the processor's state onto this component, so listener must already be set
            // when Refresh is called.
            this.processInitializationChange(this.listener.IsInitialized);
        }

        #endregion

        /// <summary>
        /// Unregisters first, then clears every event subscription and the processor reference; any
        /// exception is logged rather than rethrown.
        /// </summary>
        void IDisposable.Dispose()
        {
            try
            {
                Registrar.UnRegister(this);
                if (OnInitializationChange != null)
                    OnInitializationChange = null;

                if (OnLogSuccess != null)
                    OnLogSuccess = null;

                if (OnLogFailure != null)
                    OnLogFailure = null;

                if (this.listener != null)
                    this.listener = null;

                Ready = false;
            }
            catch (Exception e)
            {
                ErrorLog.Exception("GarveLio.Isaac.LogComponent.Dispose: ", e);
            }
        }
     }
}
