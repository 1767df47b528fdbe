/*
 * Receives game commands from the transaction broker and applies them to RoundManager. Each update
 * is chained onto the task of the previous one. It then waits until ReadyForNextMessage is true
 * and runs on the main thread, where its command name picks a handler. Each handler completes a
 * TaskCompletionSource<int>, either itself or by passing it to RoundManager, and the broker gets
 * that task back. Desyncs reported by the broker are only logged.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Stormancer;
using Stormancer.Plugins;
using MsgPack.Serialization;
using Dto;

namespace Stormancer.Specific.GameSession
{
	public class GameSessionHandler 
	{
		private readonly ILogger _logger;
		/// <summary>
		/// Only created when ReadyForNextMessage goes from true to false, so it exists whenever the
		/// flag is false.
		/// </summary>
		private TaskCompletionSource <bool> _readyForNextMessageTcs;
		/// <summary>
		/// Starts completed so that updates run at once until ReadyForNextMessage is first set to
		/// false.
		/// </summary>
		private Task _readyForNextMesssageTask = TaskHelper.Completed;
		private bool _readyForNextMessage = true;

		public GameSessionHandler(GameSessionService gameSession, Stormancer.Plugins.Chat.ChatService chat, TransactionBrokerService transactionBroker, ILogger logger, string localPlayerId)
		{
			GameSession = gameSession;
			Chat = chat;
			TransactionBroker = transactionBroker;
			_logger = logger;

			// Both subscriptions are made here, so every broker update for this session comes
			// through OnUpdateGame.
			transactionBroker.OnDesynch += OnDesynch;
			transactionBroker.OnUpdateGame += OnUpdateGame;
			LocalPlayerId = localPlayerId;
		}
		/// Component réseau en charge de l'ordonnancement des messages départ tours etc..

		public TransactionBrokerService TransactionBroker { get; private set; }
		public Stormancer.Plugins.Chat.ChatService Chat { get; private set; }
		public GameSessionService GameSession { get; private set; }

		public string LocalPlayerId { get; private set; }

		/// <summary>
		/// Is the transactionBroker ready for the next message?
		/// </summary>
		public bool ReadyForNextMessage
		{
			get { return _readyForNextMessage; }
			set
			{
				// Setting the same value twice does nothing. Without this check, a second true
				// would complete an already completed source, and a second false would replace the
				// pending task.
				if (value != _readyForNextMessage)
				{
					// Completing the source releases every DoOnUpdateGame continuation waiting on
					// the task from the last false.
					if (value)
					{
						// complete the task.
						_readyForNextMessageTcs.SetResult(true);
					}
					else
					{
						// Create a new pending task.
						_readyForNextMessageTcs = new TaskCompletionSource<bool>();
						_readyForNextMesssageTask = _readyForNextMessageTcs.Task;										
					}
					_readyForNextMessage = value;
				}
			}
		}

		private void OnDesynch(string errorMessage)
		{
			_logger.Error("A desync happenned: " + errorMessage);
		}

		/// <summary>
		/// Seeded with a finished task holding 0 so that the first update has something to chain
		/// onto.
		/// </summary>
		private Task<int> _currentOnUpdateGame = TaskHelper.FromResult(0);

		private Task<int> OnUpdateGame(Stormancer.Plugins.TransactionBroker.UpdateDto update)
		{
			// The lock keeps two concurrent broker callbacks from reading the same previous task
			// and both chaining onto it.
			lock (this)
			{
				_currentOnUpdateGame = _currentOnUpdateGame.Then(() => DoOnUpdateGame(update));
				return _currentOnUpdateGame;
			}
		}

		private Task<int> DoOnUpdateGame(Stormancer.Plugins.TransactionBroker.UpdateDto update)
		{
			// The ready task is read when this runs, after the previous update's task, so a pause
			// set by an earlier command also holds back this one.
			return _readyForNextMesssageTask.Then(() =>
			{
				var tcs = new TaskCompletionSource<int>();
				// The work is posted to the main thread, and tcs.Task is returned right away. That
				// task finishes only when a handler or RoundManager sets tcs.
				MainThread.Post(() =>
				{
					_logger.Debug("Received a command: {0}", update.Command);
					switch (update.Command)
					{
						case "start":
							OnStart(update, tcs);
							break;
						case "Mulligan":
							OnMulligan(update, tcs);
							break;
						case "ChooseFirstBlood":
							OnFirstBlood(update, tcs);
							break;
						case "PlayCard":
							OnPlayCard(update, tcs);
							break;
						case "FinishTurn":
							OnFinishTurn(update, tcs);
							break;
						case "Rage":
							OnRage(update, tcs);
							break;
						default:
							_logger.Error("Unknown command from network: {0}", update.Command);
							// An unknown command fails this update's task instead of leaving it
							// pending.
							tcs.SetException(new InvalidOperationException("Unknown command from network: " + update.Command));
							break;
					}
				});
				return tcs.Task;
			});
		}

		private void OnRage(Stormancer.Plugins.TransactionBroker.UpdateDto update, TaskCompletionSource<int> tcs)
		{
			// Arguments is a single integer. A non-numeric value throws before tcs is set.
			RoundManager.Instance.DoRage(Int32.Parse(update.Arguments), tcs);
			
		}

		private void OnFinishTurn(Stormancer.Plugins.TransactionBroker.UpdateDto update, TaskCompletionSource<int> tcs)
		{
			RoundManager.Instance.AutoEnd(tcs);
		}

		private void OnMulligan(Stormancer.Plugins.TransactionBroker.UpdateDto update, TaskCompletionSource<int> tcs)
		{
			RoundManager.Instance.DoMulligan(tcs);
			
		}

		private void OnFirstBlood(Stormancer.Plugins.TransactionBroker.UpdateDto update, TaskCompletionSource<int> tcs)
		{
			// Arguments are "handIndex,boardIndex,playerId"; fewer than three parts or a non-number throws
			// before tcs is set.
			string[] parts = update.Arguments.Split(',') ;
			int handIndex = int.Parse(parts[0]);
			int boardIndex = int.Parse(parts[1]);
			string playerId = parts[2] ;
			if (!RoundManager.Instance.DoFirstBlood(handIndex, boardIndex, playerId, tcs))
			{
				tcs.SetException(new InvalidOperationException("Could not play the card!"));
			}
		}

		private void OnPlayCard(Stormancer.Plugins.TransactionBroker.UpdateDto update, TaskCompletionSource<int> tcs)
		{
			// Arguments are "handIndex,boardIndex", both integers.
			string[] parts = update.Arguments.Split(',');
			int handIndex = int.Parse(parts[0]);
			int boardIndex= int.Parse(parts[1]) ;
			if (!RoundManager.Instance.DoPlayCard(handIndex,boardIndex))
			{
				tcs.SetException(new InvalidOperationException("Could not play the card!"));
			}
			else
			{
				// On success the update's result is the game hash computed just after the card is
				// played.
				tcs.SetResult(RoundManager.Instance.ComputeGameHash());
			}
		}

		private void OnStart(Stormancer.Plugins.TransactionBroker.UpdateDto update, TaskCompletionSource<int> tcs)
		{

			// Arguments hold a Base64 MessagePack GameStartArgument. First throws if every listed
			// player has LocalPlayerId.
			byte[] args = Convert.FromBase64String(update.Arguments);
			var serializer = MessagePackSerializer.Create<Dto.GameStartArgument>();
			var startArgument = serializer.UnpackSingleObject(args);
			var otherPlayer = startArgument.Players.First(player => player.Id != LocalPlayerId);
			_logger.Debug("Init random with seed {0}", startArgument.Seed);
		
			if(!RoundManager.Instance.isAnIA)
			{
				// The shared seed is set before FirstTurn starts, and FirstTurn receives tcs to
				// complete.
				RandomProvider.InitSeed(startArgument.Seed);
				RoundManager.Instance.StartCoroutine(RoundManager.Instance.FirstTurn(otherPlayer ,tcs));
			}
		}
	}
}
