/*
 * Sections that tag log messages; each name becomes the NLog logger name for its messages.
 */
using System.ComponentModel;

namespace CalteTor
{
	public enum LogSection
	{
		Debug,
		General,
		Writer,
		Decoder,
		Voice,
		Net,
		Sound,
		Scheduler,
		Reedy,
		[Description("Qualify/Finals")]
		QualifyAndFinals,
		Endurance,
		Grid,
		Stage,
		Heat,
		Results,
		DB,
		Power,
		Plugin,
		_HEAP,
	}
}
