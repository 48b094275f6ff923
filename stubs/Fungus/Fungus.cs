// Stand-in of the Fungus dialogue framework: flowcharts run the commands of their blocks in order,
// Say shows a line in a SayDialog whose Writer signals Start and End and waits for the player's
// click, MenuDialog adds one button per option, and the MusicManager fades the music's volume.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Fungus
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandInfoAttribute : Attribute
    {
        /// <summary>
        /// The arguments are discarded in this stub; Fungus keeps them as the command's category,
        /// name and help text for its editor.
        /// </summary>
        public CommandInfoAttribute(string category, string commandName, string helpText) { }
    }

    public class Flowchart : MonoBehaviour
    {
        public virtual bool HasBlock(string blockName) => FindBlock(blockName) != null;

        public virtual bool ExecuteBlock(string blockName)
        {
            Block block = FindBlock(blockName);
            if (block == null)
            {
                Debug.LogError("Block " + blockName + " does not exist");
                return false;
            }
            // A block that is already running restarts from its first command in this stub; Fungus
            // refuses that, logs a warning and returns false.
            block.Execute();
            return true;
        }

        private Block FindBlock(string blockName) =>
            Array.Find(GetComponentsInChildren<Block>(true), b => b.blockName == blockName);
    }

    public class Block : MonoBehaviour
    {
        public string blockName = "New Block";
        public List<Command> commandList = new List<Command>();
        private int commandIndex = -1;

        internal void Execute()
        {
            commandIndex = -1;
            ContinueFrom(null);
        }

        // Goes on with the command after the one that finished.
        internal void ContinueFrom(Command finished)
        {
            if (finished != null && (commandIndex < 0 || commandList[commandIndex] != finished)) return;
            commandIndex++;
            if (commandIndex >= commandList.Count)
            {
                commandIndex = -1;
                return;
            }
            Command command = commandList[commandIndex];
            command.parentBlock = this;
            command.OnEnter();
        }
    }

    public abstract class Command : MonoBehaviour
    {
        internal Block parentBlock;

        public virtual void OnEnter() { }

        public virtual void Continue()
        {
            if (parentBlock != null) parentBlock.ContinueFrom(this);
        }

        public virtual string GetSummary() => "";
        public virtual Color GetButtonColor() => Color.white;
    }

    public class Character : MonoBehaviour
    {
        [SerializeField] protected string nameText;

        public virtual string NameText => nameText;
        public virtual void SetStandardText(string standardText) => nameText = standardText;
    }

    [CommandInfo("Narrative", "Say", "Writes text in a dialog box.")]
    public class Say : Command
    {
        [SerializeField] protected string storyText = "";
        [SerializeField] protected Character character;
        [SerializeField] protected bool waitForClick = true;
        [SerializeField] private GameObject sayDialogPrefab;
        private GameObject spawnedFrom;
        private SayDialog spawnedDialog;

        public virtual void SetStandardText(string standardText) => storyText = standardText;

        public override void OnEnter()
        {
            SayDialog sayDialog = SayDialog.GetSayDialog();
            if (sayDialogPrefab != null)
            {
                // The prefab's dialog is made once for this command.
                if (spawnedDialog == null || spawnedFrom != sayDialogPrefab)
                {
                    spawnedFrom = sayDialogPrefab;
                    spawnedDialog = Instantiate(sayDialogPrefab).GetComponent<SayDialog>();
                }
                sayDialog = spawnedDialog;
            }
            if (sayDialog == null)
            {
                Continue();
                return;
            }
            sayDialog.SetActive(true);
            sayDialog.NameText = character != null ? character.NameText : "";
            sayDialog.Say(storyText, true, waitForClick, false, true, false, null, Continue);
        }
    }

    /// <summary>
    /// Only Start and End here; Fungus also has Invalid, Pause and Resume.
    /// </summary>
    public enum WriterState { Start, End }

    public static class WriterSignals
    {
        public delegate void WriterStateHandler(Writer writer, WriterState writerState);

        public static event WriterStateHandler OnWriterState;

        public static void DoWriterState(Writer writer, WriterState writerState) => OnWriterState?.Invoke(writer, writerState);
    }

    // Types the whole text at once, then waits for the player's click when asked to.
    public class Writer : MonoBehaviour
    {
        internal void Write(bool waitForInput, Action onComplete)
        {
            WriterSignals.DoWriterState(this, WriterState.Start);
            WriterSignals.DoWriterState(this, WriterState.End);
            if (waitForInput) StartCoroutine(WaitForClick(onComplete));
            else onComplete?.Invoke();
        }

        private IEnumerator WaitForClick(Action onComplete)
        {
            do yield return null;
            while (!Input.GetMouseButtonDown(0));
            onComplete?.Invoke();
        }
    }

    public class SayDialog : MonoBehaviour
    {
        public static SayDialog ActiveSayDialog;

        public Image characterImage;

        public virtual string NameText { get; set; } = "";
        public virtual string StoryText { get; set; } = "";
        public virtual bool FadeWhenDone { get; set; }

        public static SayDialog GetSayDialog()
        {
            // With no dialog in the scene this returns null in this stub, unlike Fungus, which
            // creates one from its own prefab.
            if (ActiveSayDialog == null) ActiveSayDialog = FindObjectOfType<SayDialog>();
            return ActiveSayDialog;
        }

        public virtual void SetActive(bool state) => gameObject.SetActive(state);

        public virtual void SetCharacterImage(Sprite image)
        {
            if (characterImage == null) return;
            characterImage.sprite = image;
            characterImage.gameObject.SetActive(image != null);
        }

        public virtual void Say(string text, bool clearPrevious, bool waitForInput, bool fadeWhenDone, bool stopVoiceover, bool waitForVO, AudioClip voiceOverClip, Action onComplete)
        {
            StoryText = clearPrevious ? text : StoryText + text;
            FadeWhenDone = fadeWhenDone;
            Writer writer = GetComponent<Writer>();
            if (writer == null) writer = gameObject.AddComponent<Writer>();
            writer.Write(waitForInput, onComplete);
        }
    }

    public class MenuDialog : MonoBehaviour
    {
        public static MenuDialog ActiveMenuDialog;

        public static event Action<string> OnOptionSelected;

        public static MenuDialog GetMenuDialog()
        {
            // As with GetSayDialog, this gives null when none exists here; Fungus spawns its
            // default menu dialog.
            if (ActiveMenuDialog == null) ActiveMenuDialog = FindObjectOfType<MenuDialog>();
            return ActiveMenuDialog;
        }

        public virtual void SetActive(bool state) => gameObject.SetActive(state);

        public virtual void Clear()
        {
            foreach (Button button in GetComponentsInChildren<Button>(true)) Destroy(button.gameObject);
        }

        // Adds a button child; a click raises OnOptionSelected, then runs the action.
        public virtual bool AddOption(string text, UnityAction action)
        {
            var option = new GameObject(text, typeof(RectTransform));
            option.transform.SetParent(transform, false);
            option.AddComponent<Text>().text = text;
            option.AddComponent<Button>().onClick.AddListener(() =>
            {
                OnOptionSelected?.Invoke(text);
                action?.Invoke();
            });
            // Always true here, as each option gets a new button; Fungus reuses the dialog's fixed
            // set of buttons and returns false once all are in use.
            return true;
        }
    }

    public sealed class FungusManager : MonoBehaviour
    {
        private static FungusManager instance;

        public MusicManager MusicManager { get; private set; }

        public static FungusManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("FungusManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<FungusManager>();
                    instance.MusicManager = go.AddComponent<MusicManager>();
                }
                return instance;
            }
        }
    }

    public class MusicManager : MonoBehaviour
    {
        private AudioSource audioSourceMusic;

        private void Awake()
        {
            audioSourceMusic = gameObject.AddComponent<AudioSource>();
        }

        // Fades the music to volume over duration seconds, then calls onComplete.
        public virtual void SetAudioVolume(float volume, float duration, Action onComplete)
        {
            StopAllCoroutines();
            StartCoroutine(Fade(volume, duration, onComplete));
        }

        private IEnumerator Fade(float volume, float duration, Action onComplete)
        {
            float start = audioSourceMusic.volume;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                audioSourceMusic.volume = start + (volume - start) * Mathf.Clamp01(t / duration);
                yield return null;
            }
            audioSourceMusic.volume = volume;
            onComplete?.Invoke();
        }
    }
}
