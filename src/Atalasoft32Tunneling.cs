/*
 * Runs scanning in a separate helper executable and forwards scanner calls to it over a WCF duplex
 * named pipe. One shared instance holds the helper process, the channel factory and the channel
 * proxy. Every call to getInstance checks whether the pipe is alive and, if not, kills any old
 * helper, starts a new one and waits for its named event. It then opens a channel to an address
 * built from the new helper's process id. The forwarding methods use whatever proxy the last
 * successful renewal left.
 */
namespace r2Atalasoft
{
    using System;
    using System.Collections.Generic;
    using Velneto.RISr2.Configuration;
    using System.Diagnostics;
    using Velneto.RISr2.Lib.Scanning;
    using System.ServiceModel;
    using Velneto.RISr2.r2Common.Utils;
    using System.Threading;

    public class Atalasoft32Tunneling
    {
        /// <summary>
        /// The running helper process; its PID names the pipe endpoint.
        /// </summary>
        Process connectorProcess = null;
        IAtalasoftContract contract = null;
        /// <summary>
        /// Serializes renewals so two callers never start two helpers at once.
        /// </summary>
        private Object pipeLocker = new Object();
        /// <summary>
        /// Kept so the previous factory, and with it the previous channel, can be closed at the
        /// next renewal.
        /// </summary>
        ChannelFactory<IAtalasoftContract> pipeFactory = null;

        static Atalasoft32Tunneling instance = null;

        /// <summary>
        /// The result of renewContract is ignored, so the instance is returned even when the helper
        /// could not be started. The given callback is only bound when the pipe is rebuilt; an
        /// alive pipe keeps its earlier callback object.
        /// </summary>
        public static Atalasoft32Tunneling getInstance(IServiceCallback scanning)
        {
            if (instance == null)
                instance = new Atalasoft32Tunneling();

            instance.renewContract(scanning);

            return instance;
        }

        /// <summary>
        /// Returns true when the pipe is already alive, or when it was rebuilt and the helper
        /// answered the liveness probe.
        /// </summary>
        private bool renewContract(IServiceCallback scanning)
        {
            lock (pipeLocker)
            {
                if (!IsPipeAlive())
                {
                    string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                    UriBuilder uri = new UriBuilder(codeBase);
                    string path = Uri.UnescapeDataString(uri.Path);
                    string pathOfR2Atalasoft = System.IO.Path.GetDirectoryName(path);

                    // Any earlier helper is killed before a new one starts; failures such as an
                    // already exited process are ignored.
                    if (connectorProcess != null)
                    {
                        try
                        {
                            connectorProcess.Kill();
                        }
                        catch { }
                    }

                    connectorProcess = new Process();
                    connectorProcess.StartInfo.FileName = pathOfR2Atalasoft + "\\r2Atalasoft32.exe";
                    // Passes this process's id and the configured TWAIN flag, separated by a
                    // space.
                    connectorProcess.StartInfo.Arguments = string.Format("{0} {1}", Process.GetCurrentProcess().Id, GUIConfiguration.getInstance().UseTwain1ForScanning);
                    connectorProcess.Start();

                    // If the helper dies at once, false is returned and the old proxy is left in
                    // place.
                    if (connectorProcess.HasExited)
                        return false;

                    int connectorPID = connectorProcess.Id;

                    if (pipeFactory != null)
                    {
                        try
                        {
                            pipeFactory.Close();
                        }
                        catch { }
                    }

                    // Waits until the helper signals the named event, and gives up if the helper
                    // exits before it does.
                    using (EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, "Atalasoft32FinishLoading"))
                    {
                        while (!handle.WaitOne(1000))
                            if (connectorProcess.HasExited)
                                return false;
                    }

                    //Bind our callbacks
                    var binding = new NetNamedPipeBinding();
                    // Raised from the default 65536-byte limit so large replies are not rejected.
                    binding.MaxReceivedMessageSize = Int32.MaxValue;
                    pipeFactory = new DuplexChannelFactory<IAtalasoftContract>(scanning, binding, new EndpointAddress("net.pipe://localhost/AtalasoftContract_" + connectorPID + "/AtalasoftPipe"));
                    try
                    {
                        contract = pipeFactory.CreateChannel();
                    }
                    catch (Exception) { return false; }

                    // The outcome is decided by a real call over the new channel.
                    return IsPipeAlive();
                }

                return true;
            }
        }

        /// <summary>
        /// True only when the helper runs, a proxy exists and the remote IsPipeAlive call returns
        /// true; any exception, such as from a faulted channel, yields false.
        /// </summary>
        public bool IsPipeAlive()
        {
            try
            {
                if (connectorProcess != null && !connectorProcess.HasExited && contract != null && contract.IsPipeAlive())
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// These forwarders call the proxy directly without a liveness check, so communication
        /// exceptions reach the caller.
        /// </summary>
        public List<ScanDevice> GetDeviceNames()
        {
            return contract.GetDeviceNames();
        }

        public List<ScanDevice> GetDeviceNames_FAST()
        {
            return contract.GetDeviceNames_FAST();
        }
        public string GetDefaultDevice()
        {
            return contract.GetDefaultDevice();
        }
        public float SetSourceDevice(string aDevice)
        {
            return contract.SetSourceDevice(aDevice);
        }
        public float GetCurrentDeviceDPI()
        {
            return contract.GetCurrentDeviceDPI();
        }
        public float SelectClosestDeviceResolution(float aDPI)
        {
            return contract.SelectClosestDeviceResolution(aDPI);
        }
        public string SelectSource()
        {
            return contract.SelectSource();
        }
        public float GetDefaultResolution(string aDeviceName)
        {
            return contract.GetDefaultResolution(aDeviceName);
        }
        public void close()
        {
            contract.close();
        }
        public List<float> GetDeviceDPIs(string aDeviceName)
        {
            return contract.GetDeviceDPIs(aDeviceName);
        }
        public void AcquireImage(ScanDocType aScanDocType, decimal palette, bool useOldAtalasoftSettings, bool use1BitForBandW)
        {
            contract.AcquireImage(aScanDocType, palette, useOldAtalasoftSettings, use1BitForBandW);
        }
    }
}
