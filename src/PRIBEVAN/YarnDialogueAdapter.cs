/*
 * Adapts a dialogue runner found in the scene to the AbstractDialogueController interface:
 * listener calls go to the runner's UnityEvents, dialogue runs as a coroutine on DialogueService,
 * and GetGameData resolves placeholders in dialogue text. A placeholder is a configured special
 * character followed by a key; getGameData replaces them one at a time through
 * ResolveNextExternalText, which records each key and value in parallel lists. GetGameData builds
 * a debug string for localisation from those lists. The Yarn property finds and caches the runner,
 * and most members go through it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using RTLTMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace PRIBEVAN
{
	public class YarnDialogueAdapter : AbstractDialogueController
	{

		private const string MacroEndChars = ">>";
		private const string MacroBeginChars = "<<";
		/// <summary>
		/// Filled on the first GetEndOfKeywordChars call and reused after, so that first call's
		/// excludeExternalDataCharacters choice holds for every later call.
		/// </summary>
		private char[] _endOfKeywordCache;

		public static char[] GetEndOfKeywordBlockChars()
		{
			return EndOfKeywordChars;
		}

		public char[] GetEndOfKeywordChars( bool excludeExternalDataCharacters = false )
		{
			if (CollectionExtension.IsNullOrEmpty( _endOfKeywordCache ))
			{
				// Example: with '%' configured, a first call with false caches the built-ins plus
				// '%', so another placeholder also ends a key, as in "%A%B".
				var charList = new List<char>( EndOfKeywordChars );

				if (!excludeExternalDataCharacters)
				{
					charList.AddRange( Singleton<DialogueService>.Instance.Settings.GameDataSettings.Keys );
				}

				_endOfKeywordCache = charList.ToArray();
			}

			return _endOfKeywordCache;
		}

		/// <summary>
		/// Characters that end a key; in "Hi %Name, ok" the comma ends the key "%Name".
		/// </summary>
		private static readonly char[] EndOfKeywordChars = {
			' ', ',', '\'', '.', '\'', '[', ']', '/', '\\', '(', ')', '{', '}', '-', '!', '?', '~',
		};

		/// <summary>
		/// Scratch buffer for the right-to-left pass in GetGameData, cleared after each use so the
		/// next call starts empty.
		/// </summary>
		private FastStringBuilder fastStringBuilder = new FastStringBuilder( 2048 );

		protected YarnDialogueAdapter()
		{

		}

		public YarnDialogueAdapter( MonoBehaviour behaviour ) : base( behaviour )
		{
			_yarnDialogueFiles = new Dictionary<string, TextAsset>();
		}

		[SuppressMessage( "Interfaces & Objects", "SA1408:Conditional expressions should declare precedence", Justification = "Reviewed. Suppression is OK here." )]
		[SuppressMessage( "Style Rules", "SA1405:Debug.Assert should provide message text" )]
		[SuppressMessage( "Style Rules", "SA1401:Fields should be private", Justification = "Reviewed. Suppression is OK here." )]
		private Dictionary<string, TextAsset> _yarnDialogueFiles;

		private DialogueImplementation _yarnImplementation;
		private Coroutine _yarnRunDialogueCoroutine;

		public DialogueImplementation Yarn
		{
			get
			{
				// Game.Find runs on every access until a runner is found; while none exists, each
				// access also logs an error and returns null.
				if (_yarnImplementation == null)
				{
					_yarnImplementation = Game.Find<DialogueImplementation>();
				}

				Log.ErrorIf( "Dialogue", _yarnImplementation == null, "Could not find dialogue implementation in the scene" );

				return _yarnImplementation;
			}
		}

		public override bool TryGetStatistics(
			string keyStore,
			out Dictionary<string, int> overallValues,
			out int treesCompletedCount )
		{
			return Yarn.Dialogue.TryGetStatistics( keyStore, out overallValues, out treesCompletedCount );
		}


		public override string GetDebugPosition()
		{
			return Yarn.GetDialogueLogPrefix();
		}

		public override string GetDebugState()
		{
			return
				$"Dialogue IsRunning: {IsDialogueRunning()}\nPanel:  {Yarn.Panel}\nFile: {Yarn.Dialogue.Filename}\nNodeTitle: {Yarn.Dialogue.currentNode.title}\nNodeTags: {Yarn.Dialogue.currentNode.tag}\nNodeText: {Yarn.Dialogue.currentNode.text}";
		}

		public bool IsPunctuation( string text )
		{
			// Only "End", in any case, counts; such keys are left out of the debug string built in
			// GetGameData.
			return "End".Equals( text, System.StringComparison.OrdinalIgnoreCase );
		}

		public override string GetGameData( string rawText, string key = null )
		{
			if (string.IsNullOrEmpty( rawText ))
			{
				return string.Empty;
			}

			var processedText = rawText;

			var itemSwapDebug = new StringBuilder();
			var keysRemoved = new List<string>();
			var valuesChosen = new List<string>();

			var settings = Singleton<DialogueService>.Instance.Settings.GameDataSettings;

			// Only text with '%' gets this substitution pass and a debug string, though
			// getGameData resolves every configured character, not just '%'.
			if (rawText.Contains( "%" ))
			{
				if (settings.Keys.IsNullOrEmpty())
				{
					Log.Error( "Settings are not initialised yet cannot replace contextual text" );
				}

				// keysRemoved and valuesChosen grow together, one entry per replaced key, so index
				// i pairs a key with its value.
				processedText = getGameData( rawText, keysRemoved, valuesChosen );

				for (var i = 0; i < keysRemoved.Count; i++)
				{
					if (IsPunctuation( keysRemoved[i] ))
					{
						continue;
					}

					var replacer = settings.GetDataReplacerT2( '%' );
					var replacerObject = settings.GetDataReplacerObject( '%' );

					var loggingData = replacer( keysRemoved[i], valuesChosen[i] );

					if (!string.IsNullOrEmpty( loggingData ))
					{
						var loc = replacerObject.GetParameter( keysRemoved[i], "LocContext" );

						// For keys whose LocContext is either of these two contexts, the debug
						// value is the ChosenCharacter global property rather than the replacer's
						// output.
						if (loc.Equals( "Klaus", System.StringComparison.OrdinalIgnoreCase ) ||
						    loc.Equals( "Karin", System.StringComparison.OrdinalIgnoreCase ))
						{
							var loggedGender = GlobalProperties.Get<string>( "ChosenCharacter" );
							itemSwapDebug.Append( $"{keysRemoved[i]}={loggedGender}" );
						}
						else
						{
							itemSwapDebug.Append( $"{keysRemoved[i]}={loggingData}" );
						}
					}
					else
					{
						itemSwapDebug.Append( $"{keysRemoved[i]}=Error" );
					}

					// Don't append if last
					if (i < keysRemoved.Count - 1)
					{
						var nextIndex = i + 1;
						var isPunctuationNext = IsPunctuation( keysRemoved[nextIndex] );

						if (!isPunctuationNext)
						{
							_ = itemSwapDebug.Append( "|" );
						}
					}
				}
			}

			var debugLog = itemSwapDebug.ToString();

			if (!string.IsNullOrEmpty( key ))
			{
				// A known key swaps in the localised text, given the debug string. An unknown key
				// returns the substituted text at once, after a right-to-left pass for Arabic,
				// skipping the "~" and "§" steps.
				if (LocalisationService.HasKey( key, true ))
				{
					processedText = Singleton<LocalisationService>.Instance.GetLocalisedText( key, debugLog );
				}
				else
				{
					if (LocalisationService.GetLanguage().Equals( "Arabic", System.StringComparison.InvariantCultureIgnoreCase ))
					{
						RTLSupport.FixRTL( processedText, fastStringBuilder, false, false, true );
						processedText = fastStringBuilder.ToString();
						fastStringBuilder.Clear();
					}
					return processedText;
				}
			}
			else
			{
				Log.Error( "Localisation", "TODO: No Localised key passed for: " + rawText );
			}

			if (string.IsNullOrEmpty( processedText ))
			{
				return string.Empty;
			}

			if (processedText.Contains( "~" ))
			{
				// Each "~" becomes an End key and is resolved through the game-data replacers like
				// any other; the keys and values from this pass are discarded.
				processedText = processedText.Replace( "~", "%End" );
				var keys = new List<string>();
				var choices = new List<string>();
				processedText = getGameData( processedText, keys, choices );
			}

			if (processedText.Contains( "§" ))
			{
				// Runs after every substitution, so a '%' produced here stays in the text rather
				// than being read as a placeholder.
				processedText = processedText.Replace( "§", "%" );
			}

			return processedText;
		}

		/// <summary>
		/// For each configured character, replaces the first placeholder again and again until none
		/// is left. It then recurses if the inserted values brought back any configured character,
		/// such as one handled earlier in the loop.
		/// </summary>
		private string getGameData( string rawText, List<string> keysRemoved, List<string> valuesChosen )
		{
			var settings = Singleton<DialogueService>.Instance.Settings.GameDataSettings;

			if (!StringExtensions.ContainsAny( rawText, settings.Keys ))
			{
				return rawText;
			}

			var lastMatch = 0;

			foreach (var specialDataCharacter in settings.Keys)
			{
				var containsSpecialCharacters = true;

				while (containsSpecialCharacters)
				{
					// lastMatch only tests whether an occurrence remains; ResolveNextExternalText
					// itself always takes the first one.
					lastMatch = rawText.IndexOf( specialDataCharacter, lastMatch );

					if (lastMatch == -1)
					{
						lastMatch = 0;
						containsSpecialCharacters = false;
						break;
					}

					var replacer = settings.GetDataReplacer( specialDataCharacter );
					rawText = ResolveNextExternalText( rawText, specialDataCharacter, replacer, keysRemoved, valuesChosen );
				}

				lastMatch = 0;
			}

			return StringExtensions.ContainsAny( rawText, settings.Keys ) ? getGameData( rawText, keysRemoved, valuesChosen ) : rawText;
		}

		/// <summary>
		/// Worked example: "Hi %Name, ok" with '%' gives start 3 and end 8 at the comma, so length
		/// 5 and key "%Name". The text becomes "Hi , ok", "Name" is looked up, and its value is
		/// inserted at 3, e.g. "Hi Ana, ok".
		/// </summary>
		private string ResolveNextExternalText(
			string text,
			char specialCharacter,
			System.Func<string, string> source,
			List<string> keys,
			List<string> valuesChosen )
		{
			var start = text.IndexOf( specialCharacter );

			if (start == -1)
			{
				return text;
			}

			var endOfGameDataSequenceChars = GetEndOfKeywordChars();

			// Searching from start + 1 keeps the special character itself, which is in the cached
			// set, from ending its own key.
			var end = text.IndexOfAny( endOfGameDataSequenceChars, start + 1 );

			if (end == -1)
			{
				end = text.Length;
			}

			var length = end - start;

			// Length 2 or less means at most one character after the symbol; this is logged, but
			// the replacement still goes ahead.
			if (length <= 2)
			{
				Log.Error( "Dialogue", $"Found invalid text sequence for special char '{specialCharacter}'. Valid end of key sequence chars are: {string.Join( "\n", StringExtensions.ToStringArray( EndOfKeywordChars ) )}\n\nText was: {text}. End index was: {end.ToString()}. Next was: {start.ToString()}. Length of whole segment was: {length.ToString()}" );
			}

			var gameDataText = Singleton<DialogueService>.Instance.Settings.GameDataSettings.GetDataReplacer( specialCharacter );

			var unprocessedKey = text.Substring( start, length );
			var processedText = text.Remove( start, length );

			var specialKey = GetKeyName( unprocessedKey );
			keys.Add( specialKey );

			var gameDataValue = gameDataText( specialKey );
			valuesChosen.Add( gameDataValue );

			return processedText.Insert( start, gameDataValue );
		}

		/// <summary>
		/// Drops the leading special character, e.g. "%Name" gives "Name"; keys of two characters
		/// or fewer are logged and returned whole, symbol included.
		/// </summary>
		public static string GetKeyName( string key )
		{
			if (string.IsNullOrEmpty( key ))
			{
				Log.Error( "Dialogue", "Key name was null" );
				return string.Empty;
			}

			if (key.Length <= 2)
			{
				Log.Error( "Dialogue", "Key was invalid too small ('" + key.Length + "' chars): '" + key + "'" );
				return key;
			}

			return (key.Substring( 1 ));
		}

		public override void RegisterForChatOptions( UnityAction onChatOptionsAction )
		{
			// Removing before adding means a repeated registration of the same callback does not
			// attach it twice; the other Register methods follow the same pattern.
			Yarn.Dialogue.OnChatOptions.RemoveListener( onChatOptionsAction );
			Yarn.Dialogue.OnChatOptions.AddListener( onChatOptionsAction );
		}

		public override void DeregisterForChatOptions( UnityAction onChatOptionsAction )
		{
			Yarn.Dialogue.OnChatOptions.RemoveListener( onChatOptionsAction );
		}

		public override void RegisterForOptionlessChat( UnityAction onOptionlessChatAction )
		{
			Yarn.Dialogue.OnOptionlessChat.RemoveListener( onOptionlessChatAction );
			Yarn.Dialogue.OnOptionlessChat.AddListener( onOptionlessChatAction );
		}

		public override void DeregisterForOptionlessChat( UnityAction onOptionlessChatAction )
		{
			Yarn.Dialogue.OnOptionlessChat.RemoveListener( onOptionlessChatAction );
		}

		public override void RegisterForStart( UnityAction onStartAction )
		{
			Yarn.Dialogue.OnChatStart.RemoveListener( onStartAction );
			Yarn.Dialogue.OnChatStart.AddListener( onStartAction );
		}

		public override void DeregisterForStart( UnityAction onStartAction )
		{
			Yarn.Dialogue.OnChatStart.RemoveListener( onStartAction );
		}

		public override void RegisterForVisited( UnityAction<string> onVisitedAction )
		{
			Yarn.Dialogue.OnNodeVisited.RemoveListener( onVisitedAction );
			Yarn.Dialogue.OnNodeVisited.AddListener( onVisitedAction );
		}

		public override void DeregisterForVisited( UnityAction<string> onVisitedAction )
		{
			Yarn.Dialogue.OnNodeVisited.RemoveListener( onVisitedAction );
		}

		public override void RegisterForComplete( UnityAction<string> onCompleteAction )
		{
			Yarn.Dialogue.OnChatComplete.RemoveListener( onCompleteAction );
			Yarn.Dialogue.OnChatComplete.AddListener( onCompleteAction );
		}

		public override void DeregisterForComplete( UnityAction<string> onCompleteAction )
		{
			Yarn.Dialogue.OnChatComplete.RemoveListener( onCompleteAction );
		}

		public override void RegisterForDialogueComplete( UnityAction<string> onDialogueCompleteEvent )
		{
			Yarn.Dialogue.OnDialogueComplete.RemoveListener( onDialogueCompleteEvent );
			Yarn.Dialogue.OnDialogueComplete.AddListener( onDialogueCompleteEvent );
		}

		public override void DeregisterForDialogueComplete( UnityAction<string> onDialogueCompleteEvent )
		{
			Yarn.Dialogue.OnDialogueComplete.RemoveListener( onDialogueCompleteEvent );
		}

		/// <summary>
		/// Removes every listener on these events, including ones added outside this adapter; with
		/// no runner in the scene there are none.
		/// </summary>
		public override void DeregisterAll()
		{
			if (Yarn == null) return;
			Yarn.Dialogue.OnChatOptions.RemoveAllListeners();
			Yarn.Dialogue.OnOptionlessChat.RemoveAllListeners();
			Yarn.Dialogue.OnChatStart.RemoveAllListeners();
			Yarn.Dialogue.OnNodeVisited.RemoveAllListeners();
			Yarn.Dialogue.OnChatComplete.RemoveAllListeners();
			Yarn.Dialogue.OnDialogueComplete.RemoveAllListeners();
		}

		public override bool IsDialogueRunning()
		{
			var yarnRunner = Yarn;

			// Run sets IsProcessing before starting the coroutine, so a just-started dialogue
			// already counts as running; with no runner the result is false.
			return yarnRunner != null && (yarnRunner.Dialogue.IsRunning || yarnRunner.Dialogue.IsProcessing);
		}

		public override void SelectedOption( int dialogueIndex )
		{
			Yarn.SelectOption( dialogueIndex );
		}

		public override void Run( IDialogueGameEvent dialogueEvent )
		{
			if (string.IsNullOrEmpty( dialogueEvent.File ) || string.IsNullOrEmpty( dialogueEvent.Sequence ) || dialogueEvent.Text == null)
			{
				Log.Error( "Dialogue", "Dialogue event had null values in its config: " + dialogueEvent.Name );
				return;
			}

			// Only the first text seen for a file is stored; RunDialogue below is still given this
			// event's own Text.
			if (!_yarnDialogueFiles.ContainsKey( dialogueEvent.File ))
			{
				_yarnDialogueFiles.Add( dialogueEvent.File, dialogueEvent.Text );
			}

			Yarn.Dialogue.IsProcessing = true;

			var playNode = dialogueEvent.Sequence;

			// Started on the DialogueService singleton and kept for Stop; a second Run replaces
			// the handle, so Stop then halts only the latest coroutine.
			_yarnRunDialogueCoroutine = Singleton<DialogueService>.Instance.StartCoroutine( Yarn.RunDialogue( playNode, dialogueEvent.Text, dialogueEvent.DialogueDelay, dialogueEvent ) );
		}

		public override void Stop()
		{
			// IsProcessing is cleared even when no coroutine is being tracked; with no runner in
			// the scene there is nothing to clear.
			if (Yarn != null) Yarn.Dialogue.IsProcessing = false;

			if (_yarnRunDialogueCoroutine != null)
			{
				Singleton<DialogueService>.Instance.StopCoroutine( _yarnRunDialogueCoroutine );
				_yarnRunDialogueCoroutine = null;
			}
		}


		public override void Release()
		{
			// Clears only the file cache; listeners and any running coroutine are left as they
			// are.
			_yarnDialogueFiles.Clear();
		}
	}
}
