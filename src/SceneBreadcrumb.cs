/*
 * Immutable record of a scene's Type and whether it is a child scene, both fixed at construction
 * and exposed read-only.
 */
using System;

public class SceneBreadcrumb
{
    private readonly Type sceneType;
    private readonly bool isChildScene;

    public SceneBreadcrumb(Type sceneType, bool isChildScene) 
    {
        this.sceneType = sceneType;
        this.isChildScene = isChildScene;
    }

    public Type SceneType
    {
        get { return sceneType; }
    }

    public bool IsChildScene
    {
        get { return isChildScene; }
    }
}
