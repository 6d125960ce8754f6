/*
 * Sends a login ticket and two user strings to a remote function and turns its single-letter reply
 * into a FunctionResult. The nested generic result carries either a value with success set, or an
 * error message with success cleared, built through its two factory methods.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Godot;

public class FirebaseControl {
    public class FirebaseResult<T> {
        public bool success;
        public T value { get; private set; }
        public string error { get; private set; }

        public static FirebaseResult<T> forValue(T value) {
            return new FirebaseResult<T> {
                success = true,
                value = value
            };
        }

        public static FirebaseResult<T> fromError(string error) {
            return new FirebaseResult<T> {
                success = false,
                error = error
            };
        }
    }
    internal static async Task<FunctionResult> SteamLogIn(string userA, string userB, string ticketString) {
        // Null arguments are replaced with empty strings, so the serialized body always contains
        // all three fields.
        string body = JsonSerializer.Serialize(new {
            usA = userA ?? "",
            usB = userB ?? "",
            t = ticketString ?? ""
        });

        var res = await CoreFunc.callFunction("ocmf", body, "crossover");

        // A failed call and any reply other than the five letters handled below both end as
        // UNKNOWN.
        if (!res.success) return FunctionResult.UNKNOWN;

        switch (res.value) {
            case "A":
                return FunctionResult.SUCCESS;
            case "B":
                return FunctionResult.USERNAME;
            case "C":
                return FunctionResult.GAME_OWN;
            case "D":
                return FunctionResult.GAME_TIME;
            case "E":
                return FunctionResult.ALREADY_CLAIMED;
        }

        return FunctionResult.UNKNOWN;
    }
}
