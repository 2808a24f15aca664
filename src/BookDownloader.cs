/*
 * Offers book text lookup, presence checks, processing and downloads. Each method only packs its
 * arguments into an object array and hands it, with a string key, to the handler from
 * EmbeddedResourceLoader.AcquireHandle together with the stream from GetResourceStream. Calls that
 * yield a value go through lso and cast its result, while void calls go through giv. The two
 * nested structs are async state machines whose MoveNext steps run the same way, with
 * AsyncTaskMethodBuilder driving resumption after each await.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyBook.Model;

internal sealed class BookDownloader : BookPathResolver {
	private static readonly HttpClient httpClient;

	private static readonly SemaphoreSlim downloadLimiter;

	/// <summary>
	/// A Lazy wrapper lets a task be created at most once per key when added through GetOrAdd,
	/// since the dictionary may run a value factory more than once but keeps only one Lazy.
	/// </summary>
	private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Lazy<Task<Result<string>>>>
		pendingDownloads;

	/// <summary>
	/// Runs the handler once, with no arguments, before any member of the class is first used.
	/// </summary>
	static BookDownloader() {
		EmbeddedResourceLoader.AcquireHandle().giv(EmbeddedResourceLoader.GetResourceStream(), "H)%./V51#m", null);
	}

	private static HttpClient CreateHttpClient() {
		return (HttpClient)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "4/8RFV51#h", null);
	}

	public string GetBookText(Book book) {
		// Slot 0 carries the instance and slot 1 the book; every instance method here uses this
		// layout, with any extra argument after them.
		object[] args = new object[2];
		args[0] = this;
		args[1] = book;
		// The result is cast directly, so a handler value of another type throws
		// InvalidCastException here.
		return (string)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", args);
	}

	public bool HasBook(Book book) {
		object[] args = new object[2];
		args[0] = this;
		args[1] = book;
		// Unboxing to bool throws NullReferenceException if the handler returns null.
		return (bool)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", args);
	}

	public void ProcessBook(Book book) {
		object[] args = new object[2];
		args[0] = this;
		args[1] = book;
		EmbeddedResourceLoader.AcquireHandle().giv(EmbeddedResourceLoader.GetResourceStream(), "0;G;:V51#g", args);
	}

	public Task<Result<string>> DownloadAsync(Book book) {
		object[] args = new object[2];
		args[0] = this;
		args[1] = book;
		// The task comes straight from the handler; this method adds no awaiting or error wrapping
		// of its own.
		return (Task<Result<string>>)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", args);
	}

	private Task<Result<string>> DownloadTextAsync(Book book, string text) {
		object[] args = new object[3];
		args[0] = this;
		args[1] = book;
		args[2] = text;
		return (Task<Result<string>>)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", args);
	}

	private Task<Result<string>> DownloadFileAsync(Book book, string url) {
		object[] args = new object[3];
		args[0] = this;
		args[1] = book;
		args[2] = url;
		return (Task<Result<string>>)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", args);
	}

	private static Result<string> CreateResult(int code, string content) {
		// Static, so the array holds only the code and the content, with no instance slot.
		object[] args = new object[2];
		args[0] = code;
		args[1] = content;
		return (Result<string>)EmbeddedResourceLoader.AcquireHandle().lso(EmbeddedResourceLoader.GetResourceStream(), "", args);
	}

	private static void HandleFile(string path) {
		object[] args = new object[1];
		args[0] = path;
		EmbeddedResourceLoader.AcquireHandle().giv(EmbeddedResourceLoader.GetResourceStream(), "KVP<:V51#S", args);
	}

	private static void StartTextDownload(ref DownloadTextStateMachine machine) {
		// Start runs the first MoveNext synchronously on the calling thread; later steps resume
		// through the builder's awaiter callbacks.
		machine.builder.Start(ref machine);
	}

	private static void StartFileDownload(ref DownloadFileStateMachine machine) {
		machine.builder.Start(ref machine);
	}

	/// <summary>
	/// Its fields hold what must survive an await: the current state, the builder that completes
	/// the returned task, the inputs, and one awaiter for each kind of awaited operation.
	/// </summary>
	private struct DownloadTextStateMachine : IAsyncStateMachine {
		public int state;

		public AsyncTaskMethodBuilder<Result<string>> builder;

		public BookDownloader owner;

		public Book book;

		public string text;

		private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter waitAwaiter;

		private ConfiguredTaskAwaitable<Result<string>>.ConfiguredTaskAwaiter resultAwaiter;

		void IAsyncStateMachine.MoveNext() {
			object[] args = new object[1];
			// Boxing copies the struct into the array, so the handler works on that copy.
			args[0] = this;
			HandlerHost handler = EmbeddedResourceLoader.AcquireHandle();
			Stream stream = EmbeddedResourceLoader.GetResourceStream();
			try {
				handler.giv(stream, "3MW@DV51$&", args);
			}
			finally {
				// Copies the boxed, possibly updated machine back into this struct, so state and
				// awaiter changes made by the handler are kept. It sits in finally so the
				// copy-back also happens when the handler throws.
				this = (DownloadTextStateMachine)args[0];
			}
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
			// Forwards to the builder so it can keep the boxed machine it resumes on later awaits.
			builder.SetStateMachine(stateMachine);
		}

		private static void AwaitWait(ref ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter, ref DownloadTextStateMachine machine) {
			// Passes the machine by ref so the builder resumes this same instance, calling
			// MoveNext when the awaiter completes.
			machine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
		}

		private static void AwaitResult(ref ConfiguredTaskAwaitable<Result<string>>.ConfiguredTaskAwaiter awaiter, ref DownloadTextStateMachine machine) {
			machine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
		}
	}

	/// <summary>
	/// Keeps the URL, the book, the response, the content stream and the file stream across awaits,
	/// with separate awaiters for the response, the stream and the write.
	/// </summary>
	private struct DownloadFileStateMachine : IAsyncStateMachine {
		public int state;

		public AsyncTaskMethodBuilder<Result<string>> builder;

		public string url;

		public Book book;

		private string fileName;

		private HttpResponseMessage response;

		private ConfiguredTaskAwaitable<HttpResponseMessage>.ConfiguredTaskAwaiter responseAwaiter;

		private Stream contentStream;

		private ConfiguredTaskAwaitable<Stream>.ConfiguredTaskAwaiter streamAwaiter;

		private FileStream fileStream;

		private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter writeAwaiter;

		void IAsyncStateMachine.MoveNext() {
			object[] args = new object[1];
			args[0] = this;
			HandlerHost handler = EmbeddedResourceLoader.AcquireHandle();
			Stream stream = EmbeddedResourceLoader.GetResourceStream();
			try {
				handler.giv(stream, "HD@70V51#J", args);
			}
			finally {
				// Same copy-back as in the text machine, needed for the same reason.
				this = (DownloadFileStateMachine)args[0];
			}
		}

		[DebuggerHidden]
		void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
			builder.SetStateMachine(stateMachine);
		}

		private static void AwaitResponse(ref ConfiguredTaskAwaitable<HttpResponseMessage>.ConfiguredTaskAwaiter awaiter, ref DownloadFileStateMachine machine) {
			machine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
		}

		private static void AwaitStream(ref ConfiguredTaskAwaitable<Stream>.ConfiguredTaskAwaiter awaiter, ref DownloadFileStateMachine machine) {
			machine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
		}

		private static void AwaitWrite(ref ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter, ref DownloadFileStateMachine machine) {
			machine.builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
		}
	}

	/// <summary>
	/// Bundles the owner, the book and the text with a delegate that returns a download task, in
	/// one reference-type object.
	/// </summary>
	private sealed class DownloadClosure {
		public BookDownloader owner;

		public Book book;

		public string text;

		public Func<Task<Result<string>>> fetchFunc;
	}
}
