// The studio's action base class is Alpha.Action. The files outside namespace Alpha that import both System and
// Alpha (Animations.cs, Splash.cs, SplashController.cs, ...) mean System.Action by a bare `Action`, which the two
// imports would make ambiguous. This alias says so for the whole game assembly; code inside namespace Alpha still
// finds Alpha.Action first, and code elsewhere that means the action class writes Alpha.Action (as MapObject.cs does).
global using Action = System.Action;
