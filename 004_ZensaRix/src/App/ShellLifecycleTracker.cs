/*
 * Tracks the shell's lifecycle state in memory. Each TransitionTo call swaps the current state,
 * appends an immutable transition record to a history that only grows, logs it, and raises
 * Transitioned. Readers get a read-only view of that history.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Yummy.Logging;

namespace ZensaRix.App;

public class ShellLifecycleTracker {
    private readonly ILogger<ShellLifecycleTracker> logger;
    /// <summary>
    /// Holds the enum's default value until the first TransitionTo.
    /// </summary>
    private ShellLifecycleState currentState;
    private readonly List<ShellLifecycleTransition> transitionHistory = [];

    public ShellLifecycleTracker(ILogger<ShellLifecycleTracker> logger) {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public ShellLifecycleState CurrentState => currentState;

    public IReadOnlyList<ShellLifecycleTransition> TransitionHistory {
        get {
            // This wraps the list rather than copying it, so later transitions show up in views
            // already handed out.
            return new ReadOnlyCollection<ShellLifecycleTransition>(transitionHistory);
        }
    }

    public event EventHandler<ShellLifecycleTransition>? Transitioned;

    public void TransitionTo(ShellLifecycleState nextState, string reason, ILoggerFacade? traceLogger = null) {
        ShellLifecycleState previousState = currentState;
        // Nothing rejects a repeat of the current state, so it is still recorded, logged and
        // raised.
        currentState = nextState;

        ShellLifecycleTransition transition = new(previousState, nextState, reason, DateTimeOffset.Now);
        transitionHistory.Add(transition);

        logger.LogInformation("FMS shell state: {PreviousState} -> {NextState}; {Reason}", previousState, nextState, reason);
        traceLogger?.LogInfo("FMS shell state: {0} -> {1}; {2}", previousState, nextState, reason);

        // Handlers run synchronously after recording, so CurrentState already holds nextState.
        Transitioned?.Invoke(this, transition);
    }
}

public class ShellLifecycleTransition {
    public ShellLifecycleTransition(ShellLifecycleState previousState, ShellLifecycleState nextState, string reason, DateTimeOffset changedAt) {
        this.PreviousState = previousState;
        this.NextState = nextState;
        this.Reason = reason;
        ChangedAt = changedAt;
    }

    public ShellLifecycleState PreviousState { get; }
    public ShellLifecycleState NextState {  get; }
    public string Reason { get; }
    public DateTimeOffset ChangedAt {  get; }
}
