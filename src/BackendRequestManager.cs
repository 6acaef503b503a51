/*
 * Sends typed backend requests and routes their responses. A response without errors is broadcast
 * to every registered service and then passed to the success callback. An error response goes to
 * the failure callback or, if there is none, is stored in error, after which further errors are
 * only logged until ClearError is called.
 */
using GameSparks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class BackendRequestManager
{
    private const int RequestTimeoutSeconds = 10000;

    public static void SendRequest<IN, OUT>(GSTypedRequest<IN, OUT> request, Action<OUT> successCallback = null, Action<OUT> failedCallback = null)
        where IN : GSTypedRequest<IN, OUT>
        where OUT : GSTypedResponse
    {
        Debug.Log(request.JSONString);

        request.Send(GetSuccessDelegate(successCallback, failedCallback), GetFailedDelegate(failedCallback), RequestTimeoutSeconds);
    }

    private static void SuccessResponse<OUT>(OUT response, Action<OUT> callback)
        where OUT : GSTypedResponse
    {
        // Services see the response before the caller's callback runs, so state they update, such
        // as catalog ownership, is already current inside the callback.
        foreach(var service in registeredServices)
        {
            service.OnGSRequestSuccess<OUT>(response);
        }
        
        if(callback != null)
        {
            callback(response);
        }
    }

    private static void FailedResponse<OUT>(OUT response, Action<OUT> callback)
        where OUT : GSTypedResponse
    {
        Debug.LogError("Got GS Error: " + response.JSONString);

        // Keeps the first unhandled error: while one is stored, later errors skip the callback
        // too, even when a callback was supplied.
        if (error != null)
            return;

        // A response with HasErrors set but null Errors reaches neither the callback nor error.
        if (response.HasErrors && response.Errors != null)
        {
            Debug.LogError("GS response error: " + response.Errors.JSON);

            if (callback != null)
            {
                callback(response);
            }
            else
            {
                error = response;
            }
        }
    }

    public static void ClearError()
    {
        error = null;
    }

    public static GSTypedResponse error { get; set; }

    private static List<AbstractBackendManager> registeredServices = new List<AbstractBackendManager>();
    public static void RegisterService(AbstractBackendManager service)
    {
        // Duplicate registrations are ignored, so a service gets each broadcast once.
        if (!registeredServices.Contains(service))
        {
            registeredServices.Add(service);
        }
    }

    public static void UnregisterService(AbstractBackendManager service)
    {
        if(registeredServices.Contains(service))
        {
            registeredServices.Remove(service);
        }
    }

    public static void ClearServicies()
    {
        registeredServices.Clear();
    }

    #region - PRIVATE METHODS -

    private static Action<OUT> GetSuccessDelegate<OUT>(Action<OUT> successCallback = null, Action<OUT> failedCallback = null)
        where OUT : GSTypedResponse
    {
        return (response) =>
        {
            // Responses reaching the success delegate are checked again, and any with errors take
            // the failure path.
            if (!response.HasErrors)
            {
                SuccessResponse(response, successCallback);
            }
            else
            {
                FailedResponse(response, failedCallback);
            }
        };
    }

    private static Action<OUT> GetFailedDelegate<OUT>(Action<OUT> failedCallback = null)
        where OUT : GSTypedResponse
    {
        return (response) =>
        {
            FailedResponse(response, failedCallback);
        };
    }


    #endregion - PRIVATE METHODS -
}
