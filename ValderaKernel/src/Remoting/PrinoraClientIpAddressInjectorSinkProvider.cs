/*
 * Adds a .NET Remoting server channel sink that copies the caller's IP address from the transport
 * headers into a VallaraRemotingContext call argument. CreateSink first builds the next provider's
 * sink, then wraps it in Sink so that this sink runs ahead of it. On a request, Sink sets the
 * address, pushes itself onto the sink stack and forwards the call. On an asynchronous response,
 * it repeats the header scan before passing the response back up. Next must be assigned before
 * CreateSink is called.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Services;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Remoting
{
    /// <summary>
    /// Server channel sink provider that inserts a sink storing the caller's IP address into the
    /// VallaraRemotingContext argument of each method call.
    /// </summary>
    internal class PrinoraClientIpAddressInjectorSinkProvider : IServerChannelSinkProvider
    {
        #region classes...

        /// <summary>
        /// Sink keeps only the next sink and delegates all real processing to it; its sole effect
        /// is to change a call argument in place.
        /// </summary>
        class Sink : BaseChannelObjectWithProperties, IServerChannelSink
        {
            #region Attributes...

            IServerChannelSink _nextSink;

            #endregion
            #region Constructors...

            internal Sink(IServerChannelSink nextSink)
            {
                _nextSink = nextSink;
            }

            #endregion
            #region IServerChannelSink

            /// <summary>
            /// Returns the base dictionary unchanged, so this sink exposes no properties of its
            /// own.
            /// </summary>
            public override System.Collections.IDictionary Properties
            {
                get
                {
                    return base.Properties;
                }
            }

            #region AsyncProcessResponse, GetResponseStream...

            public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, System.IO.Stream stream)
            {
                // The same scan runs on the response message and response headers, and only has an
                // effect if the message exposes a VallaraRemotingContext argument.
                _processMessageHeaders(msg, headers);

                sinkStack.AsyncProcessResponse(msg, headers, stream);
            }

            public System.IO.Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
            {
                // Null means this sink supplies no response stream of its own.
                return null;
            }

            public IServerChannelSink NextChannelSink
            {
                get 
                {
                    return _nextSink;
                }
            }
            #endregion
            #region ProcessMessage

            public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, 
                IMessage requestMsg, 
                ITransportHeaders requestHeaders, 
                System.IO.Stream requestStream, 
                out IMessage responseMsg, out ITransportHeaders responseHeaders, out System.IO.Stream responseStream)
            {
                _processMessageHeaders(requestMsg, requestHeaders);

                // Pushing with null state registers this sink to receive AsyncProcessResponse if
                // the call completes asynchronously.
                sinkStack.Push(this, null);

                // The processing result and all out values come straight from the next sink.
                return _nextSink.ProcessMessage(sinkStack, requestMsg, requestHeaders, requestStream, out responseMsg, out responseHeaders, out responseStream);
            }
            #endregion

            /// <summary>
            /// Scans the call arguments for the first VallaraRemotingContext and sets its
            /// ClientIpAddress from the transport header; any failure is swallowed so the call
            /// still goes ahead.
            /// </summary>
            private void _processMessageHeaders(IMessage message, ITransportHeaders headers)
            {
                try 
                {
                    IMethodMessage methodMessage = message as IMethodMessage;

                    if(methodMessage == null)
                        return;

                    VallaraRemotingContext remotingContext = null;

                    // The loop stops at the first matching argument, so any later
                    // VallaraRemotingContext arguments are left untouched.
                    foreach(object parameter in methodMessage.Args)
                    {
                        remotingContext = parameter as VallaraRemotingContext;
                        // The comparison casts both sides to VallaraValue, so it goes through
                        // VallaraValue's equality rather than reference equality.
                        if(remotingContext != null)
                        {
                            break;
                        }
                    }

                    if (remotingContext == null)
                        return;

                    // If the header value is not an IPAddress, the cast throws
                    // InvalidCastException, which the empty catch absorbs, leaving the context
                    // unchanged.
                    remotingContext.ClientIpAddress = (IPAddress)headers["__IPAddress"];
                }
                catch
                {
 
                }
            }

            #endregion
        }
        #endregion
        #region Attributes...

        IServerChannelSinkProvider _nextProvider;

        #endregion
        #region Constructors...

        internal PrinoraClientIpAddressInjectorSinkProvider()
        {
        }
        #endregion
        #region IServerChannelSinkProvider Membres...

        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            // This throws NullReferenceException if Next was never set, because the next
            // provider's sink must be created first.
            IServerChannelSink nextSink = _nextProvider.CreateSink(channel);

            return new Sink(nextSink);
        }

        /// <summary>
        /// This provider contributes no channel data.
        /// </summary>
        public void GetChannelData(IChannelDataStore channelData)
        {
        }

        public IServerChannelSinkProvider Next
        {
            get
            {
                return _nextProvider;
            }
            set
            {
                _nextProvider = value;
            }
        }
        #endregion
    }
}
