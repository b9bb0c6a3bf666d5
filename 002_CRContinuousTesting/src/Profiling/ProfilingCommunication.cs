/*
 * Runs one profiling session with the profiled process, identified by ID, over named shared memory
 * and events. Initialize first lets the result handler set up its own channel, then creates a
 * settings block and a JIT block, starts a background loop and writes the session settings. Each
 * JIT request carries a method body. The loop rewrites that body with injected instrumentation
 * when the method is known and writes it back into the same block. When the handler reports its
 * result, the session closes the handler and stops the JIT loop. It then passes the result to the
 * service unless the session was aborted, and raises CommunicationEnded again.
 */
using CR_ContinuousTesting.Core;
using CR_ContinuousTesting.Core.Events;
using CR_ContinuousTesting.Options;
using CR_ContinuousTesting.Profiling.Injection;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CR_ContinuousTesting.Profiling {
    public class ProfilingCommunication : IProfilingCommunication {
        const int SolutionMMFSize = 1048576;
        const int JitCompilationMMFSize = 1048576;
        const string SolutionMMFName = "CodeRush_Profiler_SolutionMMFile";
        const string JitCompilationMMFName = "CodeRush_Profiler_JitCompilationMMFile";
        const string JitCompilationEventStartedName = "CodeRush_Profiler_JitCompilationEventStarted";
        const string JitCompilationEventFinishedName = "CodeRush_Profiler_JitCompilationEventFinished";
        readonly IContinuousTestingService service;
        readonly ContinuousTestingOptions options;
        readonly ICommunicationHandler handler;
        CommunicationStream solutionStream;
        CommunicationStream jitCompilationStream;
        EventWaitHandle jitCompilationStartedEvent;
        EventWaitHandle jitCompilationFinishedEvent;
        public ProfilingCommunication(IContinuousTestingService service, ContinuousTestingOptions options, ICommunicationHandler handler, string id) {
            this.service = service;
            this.options = options;
            this.handler = handler;
            ID = id;
        }
        public event EventHandler<ResultReceivedEventArgs> CommunicationEnded;
        /// <summary>
        /// Replaces each %NAME% pair with the environment variable's value, scanning from the end.
        /// For example, %TEMP%\logs finds the closing % at index 5 and the opening one at 0, so the
        /// six characters from 0 are replaced. Scanning leftward keeps the inserted text from being
        /// scanned again. A lone % stays as it is, and an unset or empty variable leaves the %NAME%
        /// text unchanged.
        /// </summary>
        public static string ExpandPath(string path) {
            if(string.IsNullOrEmpty(path)) {
                return path;
            }
            int indexStart = -1;
            for(int i = path.Length - 1; i >= 0; i--) {
                if(path[i] == '%') {
                    if(indexStart < 0) {
                        indexStart = i;
                    } else {
                        var length = indexStart - i + 1;
                        var command = path.Substring(i, length);
                        path = path.Remove(i, length).Insert(i, ExpandCommand(command));
                        indexStart = -1;
                    }
                }
            }
            return path;
        }
        static string ExpandCommand(string command) {
            if(!command.StartsWith("%") || !command.StartsWith("%"))
                return command;
            return TryToExpandEnvironment(command.Trim(new char[] { '%' }), command);
        }
        private static string TryToExpandEnvironment(string variable, string original) {
            var value = Environment.GetEnvironmentVariable(variable);
            if(!string.IsNullOrEmpty(value)) {
                return value;
            }
            return original;
        }
        /// <summary>
        /// Closing the handler sets ShouldTerminate before the JIT started event is signalled, so
        /// the JIT loop wakes, sees the flag and returns instead of reading another request. The
        /// result reaches the service only when the session was not aborted, but CommunicationEnded
        /// is raised either way.
        /// </summary>
        void ehCommunicationEnded(object sender, ResultReceivedEventArgs args) {
            var handler = sender as ICommunicationHandler;
            if(handler != null) {
                handler.CommunicationEnded -= ehCommunicationEnded;
                handler.Close();
            }
            jitCompilationStartedEvent.Set();
            if(!handler.AbortRequested) {
                service.AcceptResult(args.Result);
            }
            OnCommunicationEnded(args.Result);
        }
        /// <summary>
        /// Expands environment variables, makes sure the path ends in a backslash and creates the
        /// directory if it is missing; a null or empty setting becomes a lone backslash.
        /// </summary>
        private string GetCorrectDirectory(string directory) {
            const string DirectorySeparator = "\\";
            var path = ExpandPath(directory);
            if(string.IsNullOrEmpty(path) || !path.EndsWith(DirectorySeparator)) {
                path += DirectorySeparator;
            }
            if(!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            return path;
        }
        /// <summary>
        /// The service looks assemblies up by name without extension, so Tests.dll becomes Tests;
        /// an unknown assembly yields null and leaves the method body untouched.
        /// </summary>
        IMethodInfo GetMethod(string assemblyName, int token, int id) {
            assemblyName = Path.GetFileNameWithoutExtension(assemblyName);
            var info = service.GetAssembly(assemblyName);
            if(info == null) {
                return null;
            }
            return info.SetMethodID(token, id);
        }
        /// <summary>
        /// Reads one request from the start of the JIT block in this fixed order: safe flag, x64
        /// flag, address, register ID, method ID, metadata token, assembly name, body length and
        /// body bytes. The reply overwrites the same block from offset 0 as a length followed by
        /// the body. Unknown methods, and methods without sequences, get their body back unchanged.
        /// </summary>
        void HandleJitCompilation() {
            int offset = 0;
            bool safe = jitCompilationStream.ReadInt(ref offset) == 1;
            bool x64 = jitCompilationStream.ReadInt(ref offset) == 1;
            long address = jitCompilationStream.ReadLong(ref offset);
            int idReg = jitCompilationStream.ReadInt(ref offset);
            int id = jitCompilationStream.ReadInt(ref offset);
            int token = jitCompilationStream.ReadInt(ref offset);
            string assemblyName = jitCompilationStream.ReadString(ref offset);
            int length = jitCompilationStream.ReadInt(ref offset);
            // A length that is negative or larger than the space left after the header is refused
            // with a zero-length reply, so no oversized buffer is allocated or read.
            if(length < 0 || length > JitCompilationMMFSize - offset) {
                offset = 0;
                jitCompilationStream.WriteInt(0, ref offset);
                return;
            }
            byte[] source = new byte[length];
            jitCompilationStream.Read(source, ref offset, length);
            var method = GetMethod(assemblyName, token, id);
            if(method != null && method.Sequences != null) {
                var builder = new InstructionBuilder();
                IInjectionGenerator generator = GetInjectionGenerator(safe, x64, address, idReg, builder);
                MethodBodyWriter writer = new MethodBodyWriter();
                Injector injector = new Injector(InjectionType.Sequences, builder, generator, writer, method.Sequences, null);
                source = injector.Inject(source);
            }
            offset = 0;
            length = source.Length;
            jitCompilationStream.WriteInt(length, ref offset);
            jitCompilationStream.Write(source, ref offset, length);
        }
        /// <summary>
        /// The safe flag takes precedence over the x64 flag. The safe and x86 generators take the
        /// address truncated to int, and the register ID from the request is passed as the
        /// signature.
        /// </summary>
        IInjectionGenerator GetInjectionGenerator(bool safe, bool x64, long address, int signature, InstructionBuilder builder) {
            if(safe) {
                return new SafeInjectionGenerator((int)address, builder);
            }
            if(x64) {
                return new X64DirectInjectionGenerator(address, signature, builder);
            }
            return new X86DirectInjectionGenerator((int)address, signature, builder);
        }
        /// <summary>
        /// The flags are checked after waking and before Reset, because Abort and the
        /// end-of-session handler signal the started event just to make this loop return.
        /// </summary>
        void JitCompilationActionHandler() {
            while(true) {
                jitCompilationStartedEvent.WaitOne();
                if(handler.AbortRequested || handler.ShouldTerminate) {
                    return;
                }
                jitCompilationStartedEvent.Reset();
                HandleJitCompilation();
                // Set only after the reply has been written, so the finished signal always follows
                // a complete body.
                jitCompilationFinishedEvent.Set();
            }
        }
        private string GetObjectName(string initialName) {
            return string.Format("{0}{1}", initialName, ID);
        }
        protected virtual void OnCommunicationEnded(IResult result) {
            if(CommunicationEnded != null) {
                CommunicationEnded(this, new ResultReceivedEventArgs(result));
            }
        }
        /// <summary>
        /// The handler is initialized first, using this session's ID for its own shared objects,
        /// and the JIT loop is already running before the settings are written.
        /// </summary>
        public void Initialize(string[] assemblyNames) {
            handler.Initialize(this);
            handler.CommunicationEnded += ehCommunicationEnded;
            IMemoryMappedFileGateway file = new MemoryMappedFileGateway(GetObjectName(SolutionMMFName), SolutionMMFSize);
            solutionStream = new CommunicationStream(file);
            file = new MemoryMappedFileGateway(GetObjectName(JitCompilationMMFName), JitCompilationMMFSize);
            jitCompilationStream = new CommunicationStream(file);
            jitCompilationStartedEvent = new EventWaitHandle(false, EventResetMode.ManualReset, GetObjectName(JitCompilationEventStartedName));
            jitCompilationFinishedEvent = new EventWaitHandle(false, EventResetMode.ManualReset, GetObjectName(JitCompilationEventFinishedName));
            Task.Factory.StartNew(JitCompilationActionHandler);
            int offset = 0;
            // Settings layout, in write order: a leading 1, transparency checks (1 means enabled,
            // so the option is inverted), log flag, performance-log flag, handler type, log
            // directory and the assembly names.
            solutionStream.WriteInt(1, ref offset);
            solutionStream.WriteInt(options.DisableTransparencyChecks ? 0 : 1, ref offset);
            solutionStream.WriteInt(options.EnableProfilerLogs ? 1 : 0, ref offset);
            solutionStream.WriteInt(options.EnableLogPerformance ? 1 : 0, ref offset);
            solutionStream.WriteInt((int)handler.Type, ref offset);
            solutionStream.WriteString(GetCorrectDirectory(options.ProfilerLogsDirectory), ref offset);
            solutionStream.WriteStringArray(assemblyNames, ref offset);
        }
        /// <summary>
        /// The handler is closed first, which sets its ShouldTerminate flag; the streams and events
        /// are then disposed and nulled, so a second call does nothing.
        /// </summary>
        public void Close() {
            if(handler != null) {
                handler.Close();
            }
            if(solutionStream != null) {
                solutionStream.Dispose();
                solutionStream = null;
            }
            if(jitCompilationStream != null) {
                jitCompilationStream.Dispose();
                jitCompilationStream = null;
            }
            if(jitCompilationStartedEvent != null) {
                jitCompilationStartedEvent.Close();
                jitCompilationStartedEvent = null;
            }
            if(jitCompilationFinishedEvent != null) {
                jitCompilationFinishedEvent.Close();
                jitCompilationFinishedEvent = null;
            }
        }
        /// <summary>
        /// Sets the handler's abort flag and wakes its loop, then wakes the JIT loop, which returns
        /// when it sees AbortRequested.
        /// </summary>
        public void Abort() {
            if(handler != null) {
                handler.Abort();
            }
            if(jitCompilationStartedEvent != null) {
                jitCompilationStartedEvent.Set();
            }
        }
        public string ID { get; private set; }
    }
}
