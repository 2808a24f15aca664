/*
 * Answers consent queries by handing each call to a host from
 * EmbeddedResourceLoader.AcquireHandle, together with the stream from GetResourceStream and a key
 * string for each operation. The queries cover agreements, one user's consent model and submitted
 * consent records. Each public method packs this instance and its argument into an object array
 * and returns the Task the host produces. The nested structs implement IAsyncStateMachine and
 * route each MoveNext step to the host in the same way. The constructor and each MoveNext read
 * element 0 of the argument array back in a finally block, so whatever the host leaves there
 * becomes the caller's state.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.Consent.Model;

internal sealed class ConsentService2 : IConsentQuery
{
    /// <summary>
    /// Assigned only by the constructor through InitializeOperations.
    /// </summary>
    private IAsyncOperations operations;

    public ConsentService2()
    {
        // The field is passed by reference, so the value the host leaves in the argument array is
        // stored into it.
        InitializeOperations(ref operations);
    }

    [AsyncStateMachine(typeof(GetAgreementsStateMachine))]
    public Task<Result<AgreementData[]>> GetAgreements(string a)
    {
        object[] args = new object[2] { this, a };
        // The host result is cast to the declared Task type, so a result of any other type throws
        // InvalidCastException here.
        return (Task<Result<AgreementData[]>>)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), "4J8IDV51#\"", args);
    }

    [AsyncStateMachine(typeof(GetConsentStateMachine))]
    public Task<Result<ConsentModel>> GetConsentModel(int a)
    {
        object[] args = new object[2] { this, a };
        return (Task<Result<ConsentModel>>)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), ":nXSXV51#)", args);
    }

    [AsyncStateMachine(typeof(SaveConsentStateMachine))]
    public Task<Result<object>> SubmitConsents(List<ConsentRecord> a)
    {
        object[] args = new object[2] { this, a };
        return (Task<Result<object>>)EmbeddedResourceLoader.AcquireHandle().Invoke(EmbeddedResourceLoader.GetResourceStream(), ")ks+%V51\"5", args);
    }

    /// <summary>
    /// Starts the state machine through its builder, which runs MoveNext synchronously until the
    /// first await that has not completed.
    /// </summary>
    private static void StartSaveConsent(ref SaveConsentStateMachine a)
    {
        a.Builder.Start(ref a);
    }

    private static void InitializeOperations(ref IAsyncOperations a)
    {
        object[] args = new object[1] { a };
        HandlerHost host = EmbeddedResourceLoader.AcquireHandle();
        Stream stream = EmbeddedResourceLoader.GetResourceStream();
        try
        {
            host.Execute(stream, "m@^5KV51\",", args);
        }
        finally
        {
            // Runs in finally, so the reference is refreshed from slot 0 even when Execute throws;
            // the cast fails if that slot holds something other than an IAsyncOperations or null.
            a = (IAsyncOperations)args[0];
        }
    }

    private static void StartGetAgreements(ref GetAgreementsStateMachine a)
    {
        a.Builder.Start(ref a);
    }

    private static void StartGetConsent(ref GetConsentStateMachine a)
    {
        a.Builder.Start(ref a);
    }

    /// <summary>
    /// Carries the state number, the builder, the request code and the pending awaiter for the
    /// agreements operation between MoveNext steps.
    /// </summary>
    private struct GetAgreementsStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<Result<AgreementData[]>> Builder;

        public string code;

        private TaskAwaiter<Result<UserGetRegisterAgreementDescriptionResponse>> awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            // The struct is boxed into the array, so the host works on a copy. Assigning args[0]
            // back to this in the finally block is what carries any changes into the running state
            // machine.
            object[] args = new object[1] { this };
            HandlerHost host = EmbeddedResourceLoader.AcquireHandle();
            Stream stream = EmbeddedResourceLoader.GetResourceStream();
            try
            {
                host.Execute(stream, "CnRPtV51#,", args);
            }
            finally
            {
                this = (GetAgreementsStateMachine)args[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
        {
            // Passes the boxed state machine to the builder so later continuations resume that
            // same instance.
            Builder.SetStateMachine(a);
        }

        private static void MoveNext(ref TaskAwaiter<Result<UserGetRegisterAgreementDescriptionResponse>> a, ref GetAgreementsStateMachine e)
        {
            // Through the builder, registers the state machine as the continuation of the awaiter,
            // so MoveNext runs again when the awaited task finishes.
            e.Builder.AwaitUnsafeOnCompleted(ref a, ref e);
        }
    }

    /// <summary>
    /// Same pattern for SubmitConsents; it also keeps the owning service and the list of consent
    /// records being sent.
    /// </summary>
    private struct SaveConsentStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<Result<object>> Builder;

        public ConsentService2 Owner;

        public List<ConsentRecord> consents;

        private TaskAwaiter<Result<object>> awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] args = new object[1] { this };
            HandlerHost host = EmbeddedResourceLoader.AcquireHandle();
            Stream stream = EmbeddedResourceLoader.GetResourceStream();
            try
            {
                host.Execute(stream, ")PX\"$V51\"3", args);
            }
            finally
            {
                this = (SaveConsentStateMachine)args[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
        {
            Builder.SetStateMachine(a);
        }

        private static void MoveNext(ref TaskAwaiter<Result<object>> a, ref SaveConsentStateMachine e)
        {
            e.Builder.AwaitUnsafeOnCompleted(ref a, ref e);
        }
    }

    /// <summary>
    /// Same pattern for GetConsentModel; it keeps the owning service and the user id.
    /// </summary>
    private struct GetConsentStateMachine : IAsyncStateMachine
    {
        public int State;

        public AsyncTaskMethodBuilder<Result<ConsentModel>> Builder;

        public ConsentService2 Owner;

        public int userId;

        private TaskAwaiter<Result<ConsentModel>> awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            object[] args = new object[1] { this };
            HandlerHost host = EmbeddedResourceLoader.AcquireHandle();
            Stream stream = EmbeddedResourceLoader.GetResourceStream();
            try
            {
                host.Execute(stream, "(S[\\!V51\"9", args);
            }
            finally
            {
                this = (GetConsentStateMachine)args[0];
            }
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine a)
        {
            Builder.SetStateMachine(a);
        }

        private static void MoveNext(ref TaskAwaiter<Result<ConsentModel>> a, ref GetConsentStateMachine e)
        {
            e.Builder.AwaitUnsafeOnCompleted(ref a, ref e);
        }
    }
}
