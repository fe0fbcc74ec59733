// Device stand-in: the Android device that launches the app. Placeholder until the start lands.
System.Console.WriteLine("the start is not written yet");
