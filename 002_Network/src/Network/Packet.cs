/*
 * Models one text command for a server and the handling of its XML reply. A constructor builds the
 * command in Data, and a request packet gets a unique numeric suffix and matching ID.
 * ResponseParser reads the reply into IsOK and ErrorMSG. Once Resolved is true, ResponseHandler
 * runs Success or Failed depending on IsOK. Subclasses override ResponseParser to extract data and
 * often wrap Success or Failed so that data reaches the caller.
 */
namespace Network
{
    using Depracated;
    using System;
    using System.Xml.Linq;
    using UnityEngine;
    public class Packet
    {
        /// <summary>
        /// Stays -1.0 until SendTime is assigned.
        /// </summary>
        private double m_SendTime = -1.0;
        /// <summary>
        /// One counter shared by all packets: each request takes the current value and then
        /// increments it, so IDs start at 0.
        /// </summary>
        private static int UniqueID = 0;

        public Packet()
        {
        }

        public Packet(string _Command, bool _Resend = true)
        {
            this.Data = _Command;
            this.Resend = _Resend;
        }

        /// <summary>
        /// Only request packets get an ID. For example, "GETBUDDYLIST" built when the counter is 7
        /// becomes "GETBUDDYLIST -x7" with ID 7, and the counter moves to 8.
        /// </summary>
        public Packet(string _Command, bool _isRequest, bool _Resend) : this(_Command, _Resend)
        {
            this.IsRequest = _isRequest;
            if (this.IsRequest)
            {
                this.ID = UniqueID++;
                this.Data = this.Data + " -x" + this.ID;
            }
        }

        /// <summary>
        /// The packet is a request, with an ID suffix, when at least one of the success or fail
        /// callbacks is non-null.
        /// </summary>
        public Packet(string _Command, System.Action _Success, System.Action _Fail = null, System.Action _Cancel = null, bool _Resend = true) : this(_Command, (_Success != null) || (_Fail != null), _Resend)
        {
            this.Cancel = _Cancel;
            this.Success = _Success;
            this.Failed = _Fail;
        }

        /// <summary>
        /// Always a request. The wrapper reads ErrorMSG when Failed runs, so it passes whatever
        /// ResponseParser stored.
        /// </summary>
        public Packet(string _Command, System.Action _Success, System.Action<string> _Fail, System.Action _Cancel = null, bool _Resend = true) : this(_Command, true, _Resend)
        {
            this.Cancel = _Cancel;
            this.Success = _Success;
            this.Failed = delegate {
                if (_Fail != null)
                {
                    _Fail(this.ErrorMSG);
                }
            };
        }

        public string Data { get; protected set; }

        protected string ErrorMSG { get; set; }

        public int ID { get; set; }

        public bool IsRequest { get; private set; }

        protected bool IsOK { get; set; }

        public double SendTime
        {
            get => 
                this.m_SendTime;
            set => 
                this.m_SendTime = value;
        }

        public bool Resend { get; set; }

        public bool Resolved { get; set; }

        public System.Action Success { get; protected set; }

        public System.Action Failed { get; protected set; }

        public System.Action Cancel { get; set; }

        public virtual void OnSendPacket()
        {
        }

        /// <summary>
        /// Does nothing until Resolved is true, then runs exactly one callback chosen by IsOK, so
        /// ResponseParser must run first.
        /// </summary>
        public virtual void ResponseHandler()
        {
            if (this.Resolved)
            {
                if (this.IsOK)
                {
                    this.InvokeSuccess();
                }
                else
                {
                    this.InvokeFailed();
                }
            }
        }

        /// <summary>
        /// IsOK becomes true only for CODE "OK". For "ERROR", MSG is stored in ErrorMSG, and any
        /// other value leaves IsOK false with no message. A missing /R/R changes nothing. A missing
        /// CODE or any read exception is logged and replaced by the localized invalid-format text.
        /// </summary>
        public virtual void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement element = _Packet.SelectSingleElement("/R/R", null);
                if (element != null)
                {
                    XAttribute attribute = element.Attribute("CODE");
                    if (attribute != null)
                    {
                        this.IsOK = attribute.Value == "OK";
                        if (attribute.Value == "ERROR")
                        {
                            this.ErrorMSG = element.GetStrAttr("MSG");
                        }
                    }
                    else
                    {
                        throw new Exception("Error in packet response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                Print.LogException(exception);
                this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }

        /// <summary>
        /// Each Invoke method skips a null callback and logs any exception the callback throws
        /// instead of passing it on.
        /// </summary>
        public void InvokeCancel()
        {
            if (this.Cancel != null)
            {
                try
                {
                    this.Cancel();
                }
                catch (Exception exception)
                {
                    Print.LogError("Error on packet cancel: " + exception);
                }
            }
        }

        public void InvokeFailed()
        {
            if (this.Failed != null)
            {
                try
                {
                    this.Failed();
                }
                catch (Exception exception)
                {
                    Print.LogError("Error on packet failed: " + exception);
                }
            }
        }

        public void InvokeSuccess()
        {
            if (this.Success != null)
            {
                try
                {
                    this.Success();
                }
                catch (Exception exception)
                {
                    Print.LogError("Error on packet success: " + exception);
                }
            }
        }
    }
}
