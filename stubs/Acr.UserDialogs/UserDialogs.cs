// Stand-in for Acr.UserDialogs (not served by any registry here): only the members the app calls.
// Each dialog prints what it shows and answers with the next queued answer, or else as a person
// accepting it would (Ok, first option).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title);
        void HideLoading();
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<PromptResult> PromptAsync(PromptConfig config);
        IDisposable ActionSheet(ActionSheetConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsStandIn();

        internal static readonly ConcurrentQueue<object> Answers = new ConcurrentQueue<object>();

        /// <summary>
        /// Queues the answer the next dialog gives, in order: ConfirmAsync takes a bool; PromptAsync
        /// takes a string (Ok with that text) or null (Cancel); ActionSheet takes an option's text
        /// (its Action runs) or null or the cancel text (nothing runs). With nothing queued, a
        /// confirm says Ok, a prompt says Ok with empty text and an action sheet runs its first option.
        /// </summary>
        public static void QueueAnswer(object answer) => Answers.Enqueue(answer);
    }

    /// <summary>The default UserDialogs.Instance: prints each dialog and answers it.</summary>
    public class UserDialogsStandIn : IUserDialogs
    {
        /// <summary>
        /// This only prints: no loading dialog is shown, whereas Acr.UserDialogs shows a progress
        /// dialog until HideLoading is called.
        /// </summary>
        public void ShowLoading(string title) => Console.WriteLine($"[UserDialogs] Loading: {title}");

        public void HideLoading() => Console.WriteLine("[UserDialogs] Loading hidden");

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            okText = okText ?? "Ok";
            cancelText = cancelText ?? "Cancel";
            bool ok = true;
            if (UserDialogs.Answers.TryDequeue(out object answer))
            {
                if (!(answer is bool b))
                    throw new InvalidOperationException($"Queued answer '{answer}' does not fit the confirm dialog \"{message}\".");
                ok = b;
            }
            Console.WriteLine($"[UserDialogs] Confirm \"{title}\": {message} [{okText} | {cancelText}] -> {(ok ? okText : cancelText)}");
            return Task.FromResult(ok);
        }

        /// <summary>
        /// MaxLength and OnTextChanged are never used here, so a prompt whose OnTextChanged would
        /// set IsValid to false still answers Ok. Acr.UserDialogs instead calls OnTextChanged as
        /// the text changes and keeps Ok disabled while IsValid is false.
        /// </summary>
        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            var result = new PromptResult(true, "");
            if (UserDialogs.Answers.TryDequeue(out object answer))
            {
                if (answer != null && !(answer is string))
                    throw new InvalidOperationException($"Queued answer '{answer}' does not fit the prompt \"{config.Message}\".");
                result = new PromptResult(answer != null, (string)answer ?? "");
            }
            string choice = result.Ok ? $"{config.OkText} \"{result.Text}\"" : config.CancelText;
            Console.WriteLine($"[UserDialogs] Prompt \"{config.Title}\": {config.Message} [{config.OkText} | {config.CancelText}] -> {choice}");
            return Task.FromResult(result);
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            ActionSheetOption chosen = config.Options.FirstOrDefault();
            if (UserDialogs.Answers.TryDequeue(out object answer))
            {
                if (answer != null && !(answer is string))
                    throw new InvalidOperationException($"Queued answer '{answer}' does not fit the action sheet \"{config.Title}\".");
                string text = (string)answer;
                chosen = text == null || text == config.CancelText ? null : config.Options.FirstOrDefault(o => o.Text == text);
                if (text != null && text != config.CancelText && chosen == null)
                    throw new InvalidOperationException($"The action sheet \"{config.Title}\" has no option '{text}'.");
            }
            var shown = config.Options.Select(o => o.Text).Concat(config.CancelText == null ? new string[0] : new[] { config.CancelText });
            Console.WriteLine($"[UserDialogs] Action sheet \"{config.Title}\": {config.Message} [{string.Join(" | ", shown)}] -> {chosen?.Text ?? config.CancelText ?? "(closed)"}");
            // Unlike Acr.UserDialogs, where an option's Action runs later, when the person taps
            // it, the chosen Action here runs before ActionSheet returns, so code after the call
            // already sees its effects.
            chosen?.Action?.Invoke();
            return new Closed();
        }

        class Closed : IDisposable
        {
            public void Dispose() { }
        }
    }

    public enum InputType
    {
        Number,
        NumericPassword
    }

    public class PromptTextChangedArgs
    {
        public string Value { get; set; }
        public bool IsValid { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public int? MaxLength { get; set; }
        public InputType InputType { get; set; }
        public Action<PromptTextChangedArgs> OnTextChanged { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; }
        public Action Action { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string CancelText { get; private set; }
        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();

        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ActionSheetConfig SetMessage(string message)
        {
            Message = message;
            return this;
        }

        /// <summary>Where the sheet is drawn; nothing is drawn here.</summary>
        public ActionSheetConfig SetUseBottomSheet(bool useBottomSheet) => this;

        public ActionSheetConfig SetCancel(string text)
        {
            CancelText = text;
            return this;
        }

        public ActionSheetConfig Add(string text, Action action)
        {
            Options.Add(new ActionSheetOption(text, action));
            return this;
        }
    }
}
