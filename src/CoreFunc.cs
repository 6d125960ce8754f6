/*
 * Posts a JSON body to a named remote function through one shared static HttpClient and wraps the
 * outcome. On success the result holds the response text; a bad status or a thrown exception gives
 * an error string tagged with errorLabel.
 */
using Godot;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using HttpClient = System.Net.Http.HttpClient;


public class CoreFunc
{
    // CROSSOVER_FUNC_URL points the calls at another server.
    private static string BASE_FUNC_URL = System.Environment.GetEnvironmentVariable("CROSSOVER_FUNC_URL") ?? "https://functions.example/";
    private static readonly HttpClient client = new HttpClient();
    public static async Task<FirebaseControl.FirebaseResult<String>> callFunction(string funcName, string jsonContent, string errorLabel)
    {
        GD.Print("Calling function for " + errorLabel);
        try
        {
            // call function
            HttpResponseMessage response = await client.PostAsync(BASE_FUNC_URL + funcName, new StringContent(jsonContent, Encoding.UTF8, "application/json"));
            // check for bad status code
            if (!response.IsSuccessStatusCode)
            {
                GD.Print("ERROR STATUS CODE: " + response.StatusCode);
                // A 404 with errorLabel "save", for example, yields "(save) 404".
                return FirebaseControl.FirebaseResult<String>.fromError("(" + errorLabel + ") " + (int)(response.StatusCode));
            }

            // get response
            String responseBody = await response.Content.ReadAsStringAsync();
            GD.Print(responseBody);
            return FirebaseControl.FirebaseResult<String>.forValue(responseBody);
        }
        catch (Exception e)
        {
            // Failures from both the request and the body read land here, so callers get an error
            // result instead of an exception from these steps.
            GD.Print(e);
            return FirebaseControl.FirebaseResult<String>.fromError("(" + errorLabel + ") [Exc] Likely Disconnected from Internet");
        }
    }
}
