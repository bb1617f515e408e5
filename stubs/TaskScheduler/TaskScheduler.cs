// Stand-in for the Windows Task Scheduler, a host these machines lack: only the members that
// Main_Form calls. Save keeps a task as a file (name, application, working directory, start,
// interval minutes) in one folder, and Tasks lists the saved ones. Nothing here runs a task.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace TaskScheduler
{
	public enum TaskFlags { SystemRequired = 0x1000 }

	public class Trigger
	{
		public int DurationMinutes;
		public int IntervalMinutes;
		public string Start = "00:00";
	}

	public class DailyTrigger : Trigger
	{
		public DailyTrigger(short hour, short minutes)
		{
			Start = hour.ToString("00") + ":" + minutes.ToString("00");
		}
	}

	public class Task : IDisposable
	{
		public string Name;
		public string ApplicationName;
		public string Comment;
		public string Creator;
		public string WorkingDirectory;
		public TaskFlags Flags;
		public List<Trigger> Triggers = new List<Trigger>();

		// Every saved task runs as the user who starts the scheduler: the account is not kept.
		public void SetAccountInformation(string account, string password) {}

		public void Save()
		{
			Directory.CreateDirectory(Scheduler.Folder);
			List<string> lines = new List<string>();
			lines.Add("application=" + ApplicationName);
			lines.Add("working_directory=" + WorkingDirectory);
			foreach (Trigger t in Triggers)
			{
				lines.Add("start=" + t.Start);
				lines.Add("duration_minutes=" + t.DurationMinutes);
				lines.Add("interval_minutes=" + t.IntervalMinutes);
			}
			File.WriteAllLines(Path.Combine(Scheduler.Folder, Name + ".job"), lines.ToArray());
		}

		public void Dispose() {}
	}

	public class TaskList : IEnumerable
	{
		public Task NewTask(string name)
		{
			Task task = new Task();
			task.Name = name;
			return task;
		}

		public void Delete(string name)
		{
			File.Delete(Path.Combine(Scheduler.Folder, name + ".job"));
		}

		public IEnumerator GetEnumerator()
		{
			List<Task> tasks = new List<Task>();
			if (Directory.Exists(Scheduler.Folder))
			{
				foreach (string file in Directory.GetFiles(Scheduler.Folder, "*.job"))
				{
					tasks.Add(NewTask(Path.GetFileNameWithoutExtension(file)));
				}
			}
			return tasks.GetEnumerator();
		}
	}

	public class Scheduler
	{
		// The folder of saved tasks: TaskScheduler under the user's local application data.
		public static string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler");

		public TaskList Tasks = new TaskList();
	}
}
