// Lets the timer stand-in read the farm's jobs.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("timer")]
