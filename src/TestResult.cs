/*
 * Holds one test method's outcome: its suite type, method, messages, stack trace and assertion
 * counts; Passed is true only when no assertion failed.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Diagnostics;

public class TestResult {
    public TestResult(Type s, MethodInfo m, ArrayList msgs) {
        suite = s; method = m; messages = msgs;
    }

    public bool Passed {
        get {
            return assertionsFailed == 0;
        }
    }

    public StackTrace trace;
    public Type suite;
    public MethodInfo method;
    public ArrayList messages;

    public int assertions;
    public int assertionsFailed;
}
