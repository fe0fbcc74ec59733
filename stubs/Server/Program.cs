// Replacement server for the app's backend. Placeholder until it is written.
System.Console.WriteLine("the replacement server is not written yet");
