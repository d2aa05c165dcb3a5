using UnityEngine;
using CUDLR;

/// This class demonstrates how a custom Route class can be added
/// to the server.
///
public static class GameObjectRoutes {

    /// Returns a list of all gameobjects in the current scene.
    [Route("^/object/list.json$", "(GET|HEAD)", hidden: true)]
    public static void ListGameObjects(RequestContext context) {
        string resp = "[";
        // This finds only active objects.
        Object[] objects = GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (Object obj in objects) {
            resp += string.Format("\"{0}\", ", obj.name);
        }
        // This drops the trailing ", ". With no objects the result is "[]".
        resp = resp.TrimEnd(',', ' ') + "]";
        context.Response.WriteString(resp, "application/json");
    }
}
