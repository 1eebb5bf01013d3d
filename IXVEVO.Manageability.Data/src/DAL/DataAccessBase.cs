using System;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace IXVEVO.Manageability.Data.DAL
{
    /// <summary>
    /// Data access Base class.
    /// </summary>
    /// <typeparam name="TInterface">The type of the interface.</typeparam>
    public abstract class DataAccessBase <TInterface>
    {
        /// <summary>
        /// This is set either by the constructor or by a derived class in Init; members that call
        /// through it expect one of the two to have run.
        /// </summary>
        protected TInterface InterfaceApi;

        /// <summary>
        /// Initialize the object considering the type of the transport and/or parameters.
        /// </summary>
        /// <param name="transportType">Type of transport.</param>
        /// <param name="args">The arguments.</param>
        protected abstract void Init(object transportType, params object[] args);

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAccessBase{TInterface}"/> class.
        /// </summary>
        /// <param name="interfaceApi">The interface object (Should be concrete object).</param>
        /// <param name="logger">The logger.</param>
        public DataAccessBase(TInterface interfaceApi, ILogger? logger) : this(logger)
        {
            this.InterfaceApi = interfaceApi;
        }

        /// <summary>
        /// The logger.
        /// </summary>
        protected readonly ILogger Logger = NullLogger.Instance;

        /// <summary>
        /// Prevents a default instance of the <see cref="DataAccessBase{TInterface}"/> class from being created.
        /// </summary>
        protected DataAccessBase() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataAccessBase{TInterface}"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        protected DataAccessBase(ILogger? logger)
        {
            // A null logger is replaced with a no-op logger, so derived classes can log without
            // null checks.
            this.Logger = logger ?? NullLogger.Instance;
        }
    }
}
