/*
 * Two plain structs: a date and time split into short fields from year down to milliseconds, and a
 * time-zone record that holds integer biases plus standard and daylight dates in that same layout.
 */
using System;

namespace Valdera.Kernel.DateTime 
{
	internal struct SYSTEMTIME
	{ 		
		public short year; 		
		public short month; 		
		public short dayOfWeek; 		
		public short day; 		
		public short hour; 		
		public short minute; 		
		public short second;
		public short ms; 	
	}
	
	internal struct TIME_ZONE_INFORMATION
	{ 		
		public int bias; 		
		public int standardBias; 		
		public int daylightBias; 		
		public SYSTEMTIME standardDate; 		
		public SYSTEMTIME daylightDate; 	
	}
}
