/*
 * Receives bytes from the serial port into the ReadInfo list and cuts complete frames off its
 * head. A frame starts with 170, has 50 or 255 in byte 1 and 0 in byte 2, and spans ReadInfo[4] +
 * 6 bytes; bytes that do not fit are dropped. Data.GetData parses each frame, and the State flags
 * then choose the answer: the acknowledgement in Port.ArrayOk, or the next request of a running
 * sequence such as log reading, configuration or key load and save, time setting or reset. The
 * sequences keep their position in State.nNumberSh, State.nNumberImemTM, State.offsetForSaveKey
 * and lCounter, so device frames pace the steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;

using Microsoft.Office.Interop.Excel;

using Base;
using PassportEditControl;
using TelefonEditControl;

namespace Программатор_ГМ2
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        
        /// <summary>
        /// SerialPort raises DataReceived on a thread other than the UI thread, so every call below
        /// into Data, Control and the grids is made from that thread. Each call reads what is
        /// waiting and appends it to ReadInfo. It then drains as many whole frames as the buffer
        /// holds, one per pass of the do/while loop. An incomplete tail stays in ReadInfo and is
        /// finished by a later call, so the handler never needs a frame to arrive in a single read.
        /// </summary>
        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Any exception thrown while reading or handling a frame ends this call. The catch at
            // the end only writes it to the error file. Bytes still in ReadInfo, including the
            // frame that was being handled, stay there and are looked at again by the next
            // DataReceived event.
            try
            {
                // Holds the payload length taken from byte 4 of the frame at the head of ReadInfo.
                // Every removal of a handled frame uses length + 6, so it must hold the value read
                // for the current frame when RemoveRange runs.
                int length = 0;
                // m_bNextFrame drives the do/while below. It starts true and is set false whenever the
                // buffer holds no complete frame, so one event can handle several queued frames.
                m_bNextFrame = true;
                // Number of bytes the port reports as waiting. It stays 0 when the port is missing
                // or closed; the loop then still runs over bytes already kept in ReadInfo from
                // earlier events.
                int ReadLong = 0;
                // m_bStop is read under lockerStop. When it is set the handler returns before
                // reading anything. The waiting bytes stay in the port's input buffer, and
                // ReadInfo is left as it was.
                Monitor.Enter(lockerStop);
                if (m_bStop == true)
                {
                    Monitor.Exit(lockerStop);
                    return;
                }
                Monitor.Exit(lockerStop);
                if (serialPort1 != null)
                {
                    if (serialPort1.IsOpen)
                    {
                        // BytesToRead and the nCountNotConnecting reset both happen under locker,
                        // the same lock that guards nCountConnecting further down. Any arrival of
                        // data while the port is open puts nCountNotConnecting back to 0, even if
                        // the bytes later turn out not to form a frame.
                        Monitor.Enter(locker);
                        ReadLong = serialPort1.BytesToRead;
                        nCountNotConnecting = 0;
                        Monitor.Exit(locker);
                    }
                }
                // The array is sized to the count taken above. Bytes that arrive after that moment
                // are not read here and trigger or wait for a later DataReceived event.
                Byte[] inBuffer = new Byte[ReadLong];
                if (serialPort1.IsOpen)
                {
                    serialPort1.Read(inBuffer, 0, ReadLong);
                }
                // ReadInfo persists between events, so a frame split across two reads is completed
                // here by appending the new bytes after the tail kept from the previous call.
                for (int i = 0; i < ReadLong; i++)
                {
                    ReadInfo.Add(inBuffer[i]);
                }
                // When receive logging is enabled, the whole of ReadInfo is written, not only the
                // bytes just read, so a tail kept from an earlier event appears in the file again.
                // Each value is decimal and followed by a space; for example the bytes 170, 50, 0
                // give "170 50 0 ".
                if (CSettingProgramm.IsSaveReciveDataInFile())
                {
                    string szResult = null;
                    for (int i = 0; i < ReadInfo.Count; i++)
                    {
                        szResult += Convert.ToString(ReadInfo[i], 10);
                        szResult += " ";
                    }
                    CError.WriteRecivelFile(szResult);
                }
                // Each pass looks only at the head of ReadInfo. It either handles and removes one
                // frame, drops bytes that cannot start a frame, or sets m_bNextFrame false to wait
                // for more data. A continue jumps to the while test, which is still true at that
                // point, so it starts a new pass from the head.
                do
                {
                    // An empty ReadInfo ends the loop through the else branch at the bottom.
                    if (ReadInfo.Count > 0)
                    {
                        // A frame must begin with 170. Any other first byte is dropped one at a
                        // time by the matching else branch near the end, which resynchronizes on
                        // the next 170 in the buffer.
                        if (170 == ReadInfo[0])
                        {
                            // Byte 1 must be present before it can be tested; a lone 170 stops the
                            // loop and waits for the next event.
                            if (ReadInfo.Count > 1)
                            {
                                // Byte 1 separates the two accepted frame kinds: 50 goes through
                                // the full data handling, and 255 only updates the time display.
                                // Any other value makes the whole frame be skipped by length in
                                // the matching else branch.
                                if (50 == ReadInfo[1] ||
                                    255 == ReadInfo[1])
                                {
                                    // Byte 2 must be present before it can be tested; with only
                                    // two bytes the loop waits.
                                    if (ReadInfo.Count > 2)
                                    {
                                        // Byte 2 must be 0. Otherwise the matching else branch
                                        // drops two or three bytes to realign on a later 170.
                                        if (ReadInfo[2] == 0)
                                        {
                                            // At least five bytes are needed before byte 4, the
                                            // payload length, can be read. With fewer, the loop
                                            // stops and waits.
                                            if (ReadInfo.Count > 4)
                                            {
                                                if (ReadInfo[4] >= 0)
                                                {
                                                    length = ReadInfo[4];
                                                    // The frame is complete when ReadInfo holds the
                                                    // payload length plus 6 more bytes; for example byte
                                                    // 4 = 3 needs 9 bytes in total. Otherwise the loop
                                                    // stops, and the partial frame waits for the next
                                                    // event to append the rest.
                                                    if (length + 6 <= ReadInfo.Count)
                                                    {
                                                        // A copy of exactly one frame is handed to the
                                                        // parsers, so bytes of a following frame that are
                                                        // already in ReadInfo are not seen by them.
                                                        Byte[] buffer = new Byte[length + 6];
                                                        // Outgoing frames follow the same size rule as
                                                        // incoming ones: total length is byte 4 plus 6. So
                                                        // the 8-byte AdrressRecord carries 2 in byte 4 and
                                                        // the 9-byte Reply carries 3.
                                                        Byte[] AdrressRecord = new Byte[8];
                                                        Byte[] Reply = new Byte[9];
                                                        // Set only for frames with 50 in byte 1, and only
                                                        // when Data.GetData accepts them. Every reply block
                                                        // below that checks bData therefore answers only
                                                        // such frames and stays silent for 255 frames.
                                                        bool bData = false;

                                                        int nByte;
                                                        for (nByte = 0; nByte < length + 6; nByte++)
                                                        {
                                                            buffer[nByte] = ReadInfo[nByte];
                                                        }
                                                        // Frames with 50 in byte 1 are parsed into the grid
                                                        // and list collections and count as a connection.
                                                        // Frames with 255 are parsed without them and only
                                                        // refresh the time shown in the status and tool
                                                        // strips.
                                                        if (255 != ReadInfo[1])
                                                        {
                                                            // Data.GetData receives the device type together
                                                            // with ListDataGrid and ListData, so a parsed frame
                                                            // can update those collections; its result becomes
                                                            // bData. A frame kept in ReadInfo by a continue is
                                                            // parsed again on the next pass.
                                                            bData = Data.GetData(buffer, m_eManualTypeDeviceGM,
                                                                                 ListDataGrid, ListData);
                                                            // The received byte 3 is stored in Port.ArrayOk[3].
                                                            // The acknowledgement reuses it as it is, and every
                                                            // request built below derives its own byte 3 from it
                                                            // through Data.IncCounter.
                                                            Port.ArrayOk[3] = buffer[3];
                                                            if (serialPort1.IsOpen)
                                                            {
                                                                // nCountConnecting counts accepted data frames while
                                                                // the port is open and is changed under locker, like
                                                                // nCountNotConnecting above. A frame left in
                                                                // ReadInfo by a continue and handled again on the
                                                                // next pass is counted again.
                                                                Monitor.Enter(locker);
                                                                nCountConnecting++;
                                                                Monitor.Exit(locker);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // bData stays false on this path, so none of the
                                                            // bData-gated replies are sent for a 255 frame. The
                                                            // time dialog and time request blocks below do not
                                                            // check bData and still run.
                                                            if (Data.GetData(buffer, m_eManualTypeDeviceGM))
                                                            {
                                                                // On this path the type argument is always
                                                                // TypeDeviceGM.GM5, whatever m_eManualTypeDeviceGM
                                                                // holds.
                                                                Data.GetTime(statusStrip1, buffer, toolStrip1,
                                                                             TypeDeviceGM.GM5);
                                                            }
                                                        }
                                                        // This is the idle branch. It runs only while no
                                                        // operation flag in this list is set, and it handles
                                                        // the log repeat timer, the delay counters that
                                                        // release the next step, and the plain
                                                        // acknowledgement. Delay flags such as
                                                        // bSaveConfigDelay and bLoadConfigDelay are not in
                                                        // the list, so sequences that are waiting pass
                                                        // through here.
                                                        if (!State.bGetKeyFromBPODevice && !State.bLoadInfoAboutAllD
                                                            && !State.bSaveBPOTM && !State.bSaveBPO
                                                            && !State.bSaveConfigReg && !State.bResstDevice &&
                                                            !State.bSaveKeyTM
                                                            && !State.bDefaultConfig && !State.bSaveConfig &&
                                                            !State.bReadLog
                                                            && !State.bGetKeyFromDevice && !State.bLoadKeyTM &&
                                                            !State.bLoadConfig && !State.bCloseDlgTime &&
                                                            !State.bSetTimeDevice && !State.bGetInfoSystem)
                                                        {
                                                            // Everything in the idle branch needs an accepted
                                                            // data frame; a 255 frame does nothing here and is
                                                            // not acknowledged.
                                                            if (bData)
                                                            {
                                                                // While a log transfer is running, each idle data
                                                                // frame adds one to lCounter. When more than 3 have
                                                                // passed without the log block taking over, the last
                                                                // log request is sent again.
                                                                if (State.bTransledLog)
                                                                {
                                                                    // The log block sets lCounter to 0 when it sends a
                                                                    // request, so the repeat goes out on the fifth idle
                                                                    // frame: four frames raise lCounter from 0 to 4, and
                                                                    // the fifth finds 4 > 3.
                                                                    if (lCounter > 3)
                                                                    {
                                                                        Reply[0] = (Byte) 170;
                                                                        Reply[1] = (Byte) 0;
                                                                        Reply[2] = (Byte) 50;
                                                                        // Byte 3 is derived from the counter received in the
                                                                        // current frame, not copied from the request being
                                                                        // repeated.
                                                                        Reply[3] = (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                        Reply[4] = (Byte) 3;
                                                                        Reply[5] = (Byte) 135;

                                                                        //добавляем адрес блока сообщения
                                                                        ItemsLog items = Data.IncItemLog((int) State.lAdrressRecord);

                                                                        // The address is encoded from the same
                                                                        // State.lAdrressRecord as the previous request,
                                                                        // since nothing in this branch changes it; only the
                                                                        // log block below steps the address.
                                                                        Reply[6] = (Byte) items.low;
                                                                        Reply[7] = (Byte) items.higt;
                                                                        Reply[8] = (Byte) 0;

                                                                        // Byte 8 is zeroed first, so Data.GetCrc, which
                                                                        // receives the whole array, sees a fixed value in
                                                                        // the checksum slot before the result is stored
                                                                        // there.
                                                                        Reply[8] = (Byte) Data.GetCrc(Reply);
                                                                        if (serialPort1.IsOpen)
                                                                        {
                                                                            serialPort1.Write(Reply, 0, Reply.Length);
                                                                        }
                                                                        // The repeat is written to the debug protocol file
                                                                        // with the address and the count of shown records,
                                                                        // for every program type.
                                                                        CError.WriteDebugeProtocolFile("  Repition " +
                                                                                                       State.lAdrressRecord
                                                                                                           .ToString() +
                                                                                                       "  " +
                                                                                                       State.lShowRecord
                                                                                                           .ToString());
                                                                        // The frame is removed here because the continue
                                                                        // below skips the removal at the end of frame
                                                                        // handling. No acknowledgement is sent for this
                                                                        // frame; the repeated request takes its place.
                                                                        if (ReadInfo.Count > 0)
                                                                        {
                                                                            ReadInfo.RemoveRange(0, length + 6);
                                                                        }
                                                                        // Restarting lCounter means the next repeat again
                                                                        // needs more than three idle frames.
                                                                        lCounter = 0;
                                                                        continue;
                                                                    }
                                                                    else
                                                                    {
                                                                        // Fewer than four idle frames so far: this one is
                                                                        // counted and handling goes on to the other delays
                                                                        // and the acknowledgement.
                                                                        lCounter++;
                                                                    }
                                                                }

                                                                // After a configuration row is sent, bSaveConfig is
                                                                // off and bSaveConfigDelay is on. Idle frames are
                                                                // counted in lCounter until it exceeds 500; then
                                                                // bSaveConfig is raised again, and the save block
                                                                // further down sends the next row while handling
                                                                // this same frame.
                                                                if (State.bSaveConfigDelay)
                                                                {
                                                                    // lCounter is shared with the log repeat and the GM6
                                                                    // delays, and one idle frame can add to it in
                                                                    // several of these branches.
                                                                    if (lCounter > 500)
                                                                    {
                                                                        State.bSaveConfig = true;
                                                                        State.bSaveConfigDelay = false;
                                                                    }
                                                                    else
                                                                    {
                                                                        lCounter++;
                                                                    }
                                                                }

                                                                // The GM6 waits below share one rule: a request sets
                                                                // its delay flag and lCounter = 0, and each idle
                                                                // frame adds one. On the seventh frame lCounter is 6
                                                                // > 5, so the operation flag is raised and its block
                                                                // further down sends the next request.
                                                                if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                {
                                                                    // Set after a configuration row request on GM6;
                                                                    // releases bLoadConfig.
                                                                    if (State.bLoadConfigDelay)
                                                                    {
                                                                        if (lCounter > 5)
                                                                        {
                                                                            State.bLoadConfig = true;
                                                                            State.bLoadConfigDelay = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            lCounter++;
                                                                        }
                                                                    }

                                                                    // Set after a key request on GM6; releases
                                                                    // bLoadKeyTM.
                                                                    if (State.bLoadKeyTMDelay)
                                                                    {
                                                                        if (lCounter > 5)
                                                                        {
                                                                            State.bLoadKeyTM = true;
                                                                            State.bLoadKeyTMDelay = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            lCounter++;
                                                                        }
                                                                    }
                                                                    // Set after the system information request on GM6;
                                                                    // releases bGetInfoSystem.
                                                                    if (State.bGetInfoSystemDelay)
                                                                    {
                                                                        if (lCounter > 5)
                                                                        {
                                                                            State.bGetInfoSystem = true;
                                                                            State.bGetInfoSystemDelay = false;
                                                                        }
                                                                        else
                                                                        {
                                                                            lCounter++;
                                                                        }
                                                                    }
                                                                }

                                                                // Port.ArrayOk passes through Data.CrcOk after byte
                                                                // 3 has been replaced by the received counter, and
                                                                // before it is written back as the acknowledgement.
                                                                Data.CrcOk(ref Port.ArrayOk);

                                                                if (serialPort1.IsOpen)
                                                                {
                                                                    // All four flags are in the idle list above, so here
                                                                    // they can only have been raised in this frame by
                                                                    // one of the delay releases. In that case the
                                                                    // acknowledgement is withheld, because the request
                                                                    // block further down answers this frame instead.
                                                                    if (!State.bSaveConfig && !State.bLoadConfig &&
                                                                        !State.bLoadKeyTM && !State.bGetInfoSystem)
                                                                    {
                                                                        serialPort1.Write(Port.ArrayOk, 0,
                                                                                          Port.ArrayOk.Length);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // Not gated by bData: the time dialog is closed with
                                                        // OK on the next frame of either kind, unless a time
                                                        // set is still pending. The flag is cleared, so this
                                                        // happens once.
                                                        if (State.bCloseDlgTime && !State.bSetTimeDevice)
                                                        {
                                                            Control.DialogForm(ReadConfig, StatusDialog.OK, "",
                                                                               ReadConfig.button1);
                                                            State.bCloseDlgTime = false;
                                                        }

                                                        // Runs on every frame while bSetTimeDevice stays
                                                        // set, including 255 frames, because neither this
                                                        // block nor the idle branch clears the flag.
                                                        if (State.bSetTimeDevice)
                                                        {
                                                            // 11 bytes: byte 4 = 5 payload bytes plus 6. Bytes 6
                                                            // to 9 start at zero before Data.SetDateTime fills
                                                            // the frame through ref, and byte 10 gets the
                                                            // checksum last.
                                                            Byte[] SetTimeRequest = new Byte[11];

                                                            SetTimeRequest[0] = 170;
                                                            SetTimeRequest[1] = 0;
                                                            SetTimeRequest[2] = 50;
                                                            // Derived from Port.ArrayOk[3], which only the data
                                                            // path updates; for a 255 frame it still holds the
                                                            // counter of the last frame with 50 in byte 1.
                                                            SetTimeRequest[3] = (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                            SetTimeRequest[4] = 5;
                                                            SetTimeRequest[5] = 133;

                                                            SetTimeRequest[6] = 0;
                                                            SetTimeRequest[7] = 0;
                                                            SetTimeRequest[8] = 0;
                                                            SetTimeRequest[9] = 0;

                                                            // The checksum slot is zeroed before
                                                            // Data.SetDateTime and Data.GetCrc see the array.
                                                            SetTimeRequest[10] = 0;
                                                            Data.SetDateTime(ref SetTimeRequest);
                                                            SetTimeRequest[10] = (Byte) Data.GetCrc(SetTimeRequest);
                                                            if (serialPort1.IsOpen)
                                                            {
                                                                serialPort1.Write(SetTimeRequest, 0,
                                                                                  SetTimeRequest.Length);
                                                            }
                                                        }

                                                        // While either key flag is set, each accepted data
                                                        // frame sends the same 155 request for the slot
                                                        // nNumberSh + offsetForSaveKey and row
                                                        // nNumberImemTM. Neither flag is cleared in this
                                                        // block, so the request repeats with each frame for
                                                        // as long as the flags stay set.
                                                        if (State.bGetKeyFromBPODevice || State.bGetKeyFromDevice)
                                                        {
                                                            if (bData)
                                                            {
                                                                // 9 bytes: byte 4 = 3, code 155, slot address in
                                                                // byte 6, row in byte 7, checksum in byte 8.
                                                                Reply[0] = (Byte) 170;
                                                                Reply[1] = (Byte) 0;
                                                                Reply[2] = (Byte) 50;
                                                                Reply[3] = (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                Reply[4] = (Byte) 3;
                                                                Reply[5] = (Byte) 155;

                                                                // The slot address adds the table offset:
                                                                // offsetForSaveKey is 0 for the first table and 33
                                                                // for the second, so nNumberSh = 5 in the second
                                                                // table gives 38.
                                                                Reply[6] = (Byte) (State.nNumberSh +
                                                                                   State.offsetForSaveKey);
                                                                Reply[7] = (Byte) State.nNumberImemTM;

                                                                Reply[8] = (Byte) 0;

                                                                Reply[8] = (Byte) Data.GetCrc(Reply);
                                                                if (serialPort1.IsOpen)
                                                                {
                                                                    serialPort1.Write(Reply, 0, Reply.Length);
                                                                }
                                                            }
                                                        }

                                                        // The log block sends one record request each time
                                                        // bReadLog is found set: it clears the flag at once,
                                                        // restarts the repeat counter and sends the next
                                                        // address.
                                                        if (State.bReadLog)
                                                        {
                                                            if (bData)
                                                            {
                                                                // Because bReadLog is cleared before the request
                                                                // goes out, the next request waits until the flag is
                                                                // set again; meanwhile idle frames drive the repeat
                                                                // timer.
                                                                State.bReadLog = false;
                                                                lCounter = 0;

                                                                // The transfer ends once lShowRecord passes 1023,
                                                                // that is after 1024 records, or when the log dialog
                                                                // was cancelled. The dialog is closed, the Log tool
                                                                // button is switched off and bTransledLog is
                                                                // cleared. The frame stays in ReadInfo, so with no
                                                                // other flag set the next pass acknowledges it
                                                                // through the idle branch.
                                                                if (State.lShowRecord > 1023 || LogDialog.m_bCansel)
                                                                {
                                                                    State.bReadLog = false;
                                                                    Control.DialogForm(LogDialog, StatusDialog.OK, "",
                                                                                       LogDialog.button1);
                                                                    Control.SetActionControlButton(toolStrip1,
                                                                                                   TypWindows.Log, false);
                                                                    State.bTransledLog = false;
                                                                    LogDialog.m_bCansel = false;
                                                                    continue;
                                                                }
                                                                // The address moves only when State.bMessageError is
                                                                // set: it steps down by one and wraps from 0 to
                                                                // 1023, and lShowRecord advances. Otherwise the same
                                                                // address is requested again. The flag is cleared
                                                                // after the request is sent.
                                                                if (State.bMessageError)
                                                                {
                                                                    State.lAdrressRecord--;
                                                                    // Example: lAdrressRecord 1 becomes 0 and is
                                                                    // replaced by 1023, so address 0 is never requested
                                                                    // by this step.
                                                                    if (State.lAdrressRecord == 0 ||
                                                                        State.lAdrressRecord < 0)
                                                                    {
                                                                        State.lAdrressRecord = 1023;
                                                                    }
                                                                    State.lShowRecord++;
                                                                }
                                                                // Progress bar and label both show lShowRecord, the
                                                                // number of records passed so far.
                                                                Data.UpdateProgressBar(LogDialog.progressBar1,
                                                                                       State.lShowRecord,
                                                                                       TypeUpdateProgressBar.Log);
                                                                Data.UpdateText(LogDialog.label1,
                                                                                State.lShowRecord.ToString(),
                                                                                TypWindows.Log);

                                                                // Same 9-byte layout as the repeat request: 170, 0,
                                                                // 50, counter, 3, 135, the two address bytes from
                                                                // Data.IncItemLog, and the checksum.
                                                                Reply[0] = (Byte) 170;
                                                                Reply[1] = (Byte) 0;
                                                                Reply[2] = (Byte) 50;
                                                                Reply[3] = (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                Reply[4] = (Byte) 3;
                                                                Reply[5] = (Byte) 135;

                                                                //добавляем адрес блока сообщения
                                                                ItemsLog items =
                                                                    Data.IncItemLog((int) State.lAdrressRecord);
                                                                Reply[6] = (Byte) items.low;
                                                                Reply[7] = (Byte) items.higt;
                                                                Reply[8] = (Byte) 0;
                                                                // Only the PC program type logs each normal load,
                                                                // while repeats are logged for every type.
                                                                if (CSettingProgramm.GetTypeProgram() ==
                                                                    TypeProgramm.PcProgramm)
                                                                {
                                                                    CError.WriteDebugeProtocolFile(" Load " +
                                                                                                   State.
                                                                                                       lAdrressRecord.
                                                                                                       ToString() +
                                                                                                   "  " +
                                                                                                   State.lShowRecord.
                                                                                                       ToString());
                                                                }
                                                                Reply[8] = (Byte) Data.GetCrc(Reply);

                                                                if (serialPort1.IsOpen)
                                                                {
                                                                    serialPort1.Write(Reply, 0, Reply.Length);
                                                                }
                                                                // Cleared after each request, so the next request
                                                                // moves the address only if bMessageError is raised
                                                                // again in the meantime.
                                                                State.bMessageError = false;
                                                            }
                                                        }

                                                        // During the all-device scan each accepted data
                                                        // frame sends a 164 request for nNumberSh. The scan
                                                        // ends when nNumberSh exceeds 31; the frame is then
                                                        // left in ReadInfo and handled again on the next
                                                        // pass with the flag off.
                                                        if (State.bLoadInfoAboutAllD)
                                                        {
                                                            if (bData)
                                                            {
                                                                // This block reads nNumberSh but never changes it.
                                                                if (State.nNumberSh > 31)
                                                                {
                                                                    State.bLoadInfoAboutAllD = false;
                                                                    continue;
                                                                }
                                                                // 8 bytes: byte 4 = 2, code 164, the number in byte
                                                                // 6, checksum in byte 7.
                                                                Byte[] infoRequest = new Byte[8];
                                                                infoRequest[0] = (Byte) 170;
                                                                infoRequest[1] = (Byte) 0;
                                                                infoRequest[2] = (Byte) 50;
                                                                infoRequest[3] = (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                infoRequest[4] = (Byte) 2;
                                                                infoRequest[5] = (Byte) 164;

                                                                infoRequest[6] = (Byte) State.nNumberSh;

                                                                infoRequest[7] = (Byte) 0;
                                                                infoRequest[7] = (Byte) Data.GetCrc(infoRequest);
                                                                if (serialPort1.IsOpen)
                                                                {
                                                                    serialPort1.Write(infoRequest, 0, infoRequest.Length);
                                                                }
                                                            }
                                                        }

                                                        // Key loading sends one 155 request per slot. Slots
                                                        // run through nNumberImemTM within nNumberSh, first
                                                        // with offsetForSaveKey 0 and then with 33.
                                                        if (State.bLoadKeyTM)
                                                        {
                                                            if (bData)
                                                            {
                                                                bool Stop = false;
                                                                // The end test differs by device. GM6 stops when the
                                                                // second table (offset not 0) has passed ListData[0]
                                                                // columns. Other devices stop when nNumberSh +
                                                                // offset exceeds 62; with offset 33, nNumberSh = 30
                                                                // gives 63 and ends the load.
                                                                if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                {
                                                                    Stop = (State.offsetForSaveKey != 0 &&
                                                                            State.nNumberSh > ListData[0]);
                                                                }
                                                                else
                                                                {
                                                                    Stop = (State.offsetForSaveKey +
                                                                            State.nNumberSh > 62);
                                                                }
                                                                // On completion the label and dialog report success,
                                                                // the progress bar is set one short of its maximum
                                                                // and the key flag is cleared. The Grib program type
                                                                // also closes the dialog with OK. The continue
                                                                // leaves the frame for another pass with the flag
                                                                // off.
                                                                if (Stop)
                                                                {
                                                                    AutoStartDialogOrUpdate(toolStrip1, "", this, 10);
                                                                    string status = null;
                                                                    status = "Настройки прочитаны";
                                                                    State.bOpenWindow = false;
                                                                    State.bLoadKeyTM = false;
                                                                    Data.UpdateText(ReadConfig.label1, status,
                                                                                    TypWindows.None);
                                                                    Control.SetActionControlButton(toolStrip1,
                                                                                                   TypWindows.None,
                                                                                                   false);

                                                                    Control.DialogForm(ReadConfig, StatusDialog.Correct,
                                                                                       "", ReadConfig.button1);
                                                                    Data.
                                                                        UpdateProgressBar(
                                                                        ReadConfig.progressBar1,
                                                                        ReadConfig.progressBar1.
                                                                            Maximum - 1);

                                                                    if (CSettingProgramm.GetTypeProgram() ==
                                                                        TypeProgramm.Grib)
                                                                    {
                                                                        Control.DialogForm(ReadConfig,
                                                                                           StatusDialog.OK, "", null);
                                                                    }
                                                                    continue;
                                                                }

                                                                // Passing the last column of the first table
                                                                // switches to the second: column and row restart at
                                                                // 1, offsetForSaveKey becomes 33 and
                                                                // Data.ClearFindKeyTm is called.
                                                                if (State.nNumberSh > ListData[0])
                                                                {
                                                                    State.nNumberSh = 1;
                                                                    State.nNumberImemTM = 1;
                                                                    State.offsetForSaveKey = 33;
                                                                    Data.ClearFindKeyTm();
                                                                }

                                                                string szText = null;
                                                                // The label text depends only on the table; any
                                                                // other offset leaves it null.
                                                                if (State.offsetForSaveKey == 0)
                                                                {
                                                                    szText = "Ключи Touch Memory управления ШС";
                                                                }
                                                                else if (State.offsetForSaveKey == 33)
                                                                {
                                                                    szText = "Параметры Портов Доступа";
                                                                }

                                                                Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                       State.lShowRecord);
                                                                Data.UpdateText(ReadConfig.label1, szText,
                                                                                TypWindows.None);

                                                                Reply[0] = (Byte) 170;
                                                                Reply[1] = (Byte) 0;
                                                                Reply[2] = (Byte) 50;
                                                                Reply[3] = (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                Reply[4] = (Byte) 3;
                                                                Reply[5] = (Byte) 155;

                                                                // The slot byte is nNumberSh + offsetForSaveKey, the
                                                                // same address the save path writes to with codes
                                                                // 144 and 145.
                                                                Reply[6] = (Byte) (State.nNumberSh +
                                                                                   State.offsetForSaveKey);
                                                                Reply[7] = (Byte) State.nNumberImemTM;

                                                                Reply[8] = (Byte) 0;

                                                                Reply[8] = (Byte) Data.GetCrc(Reply);
                                                                if (serialPort1.IsOpen)
                                                                {
                                                                    serialPort1.Write(Reply, 0, Reply.Length);
                                                                }
                                                                // On GM6 the next key request waits for the delay
                                                                // counter in the idle branch. On other devices
                                                                // bLoadKeyTM stays set, and each accepted data frame
                                                                // sends a request for the current slot.
                                                                if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                {
                                                                    State.bLoadKeyTMDelay = true;
                                                                    State.bLoadKeyTM = false;
                                                                    lCounter = 0;
                                                                }
                                                            }
                                                        }

                                                        // Configuration loading requests one row per step
                                                        // with code 141, with nNumberSh as the row number.
                                                        if (State.bLoadConfig)
                                                        {
                                                            if (bData)
                                                            {
                                                                // AutoStartDialogOrUpdate is called with 2 on every
                                                                // step of the configuration load.
                                                                AutoStartDialogOrUpdate(toolStrip1, "", this, 2);

                                                                // On the first row, when InfoAboutDevice reports
                                                                // TypeDeviceSoft.GM3, tabPage2 is shown with
                                                                // EnabledWindows.TypeKey.
                                                                if (State.nNumberSh == 1 &&
                                                                    InfoAboutDevice.GetNameTypeDevice() ==
                                                                    TypeDeviceSoft.GM3)
                                                                {
                                                                    SetVisibleTab(tabPage2, this,
                                                                                  EnabledWindows.TypeKey, true);
                                                                }

                                                                // Loading ends after row m_nMaxRowsSaveOrLoadConfig.
                                                                // Row 40 never ends it, so it is still requested
                                                                // even when it lies above that maximum. The first
                                                                // row of dataGridView7, 6 and 4 then gets short type
                                                                // texts for 36, 35 and 30 columns.
                                                                if (State.nNumberSh > m_nMaxRowsSaveOrLoadConfig
                                                                    && State.nNumberSh != 40)
                                                                {
                                                                    for (int i = 0; i < 36; i++)
                                                                    {
                                                                        dataGridView7.Rows[0].Cells[i].Value =
                                                                            Data.GetTypeKeyTextReduction(i);
                                                                    }
                                                                    for (int i = 0; i < 35; i++)
                                                                    {
                                                                        dataGridView6.Rows[0].Cells[i].Value =
                                                                            Data.GetTypeRelayTextReduction(i);
                                                                    }

                                                                    for (int i = 0; i < 30; i++)
                                                                    {
                                                                        dataGridView4.Rows[0].Cells[i].Value =
                                                                            Data.GetTypeSHTextReduction(i);
                                                                    }

                                                                    // Index passed for the auto-call items: 10, or 11 on
                                                                    // GM6. It is used only when Data.IsCheckGSMDevice
                                                                    // accepts the device type.
                                                                    int index = 10;
                                                                    if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                    {
                                                                        index++;
                                                                    }

                                                                    if (Data.IsCheckGSMDevice(m_eManualTypeDeviceGM))
                                                                    {
                                                                        Control.AddItemsModulAutoCall(treeView1, index);
                                                                    }

                                                                    // Key loading starts next at slot 1, 1 of the first
                                                                    // table. The continue hands this same frame to the
                                                                    // bLoadKeyTM block, which sends the first key
                                                                    // request without waiting for another frame.
                                                                    State.bOpenWindow = false;

                                                                    State.bLoadConfig = false;
                                                                    State.bLoadKeyTM = true;

                                                                    State.nNumberSh = 1;
                                                                    State.nNumberImemTM = 1;
                                                                    State.offsetForSaveKey = 0;
                                                                    continue;
                                                                }
                                                                else
                                                                {
                                                                    // The progress bar shows State.lShowRecord, which
                                                                    // this block does not change.
                                                                    Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                           State.lShowRecord);
                                                                    string statusText = null;

                                                                    // The label names the range the row belongs to:
                                                                    // 0-29, 32-35, 42-77, 78-112, 129-159, 200-207,
                                                                    // 208-215, 216 and 217-247. Rows in the gaps leave
                                                                    // the text null.
                                                                    if (State.nNumberSh >= 0 && State.nNumberSh < 30)
                                                                    {
                                                                        statusText = "Чтение параметров ШС";
                                                                    }
                                                                    else if (State.nNumberSh >= 32 &&
                                                                             State.nNumberSh < 36)
                                                                    {
                                                                        statusText = "Чтение Разделов";
                                                                    }
                                                                    else if (State.nNumberSh >= 42 &&
                                                                             State.nNumberSh < 78)
                                                                    {
                                                                        statusText = "Чтение Параметров эл. ключей";
                                                                    }
                                                                    else if (State.nNumberSh >= 78 &&
                                                                             State.nNumberSh < 113)
                                                                    {
                                                                        statusText = "Чтение Параметров реле";
                                                                    }
                                                                    else if (State.nNumberSh >= 129 &&
                                                                             State.nNumberSh < 160)
                                                                    {
                                                                        statusText = "Чтение Добавленых устройств";
                                                                    }
                                                                    else if (State.nNumberSh >= 200 &&
                                                                             State.nNumberSh < 208)
                                                                    {
                                                                        statusText = "Чтение Номеров телефонов";
                                                                    }
                                                                    else if (State.nNumberSh >= 208 &&
                                                                             State.nNumberSh < 216)
                                                                    {
                                                                        statusText =
                                                                            "Чтение признаков управления телефонов";
                                                                    }
                                                                    else if (State.nNumberSh >= 216 &&
                                                                             State.nNumberSh < 217)
                                                                    {
                                                                        statusText = "Чтение порога лимита";
                                                                    }
                                                                    else if (State.nNumberSh >= 217 &&
                                                                             State.nNumberSh < 248)
                                                                    {
                                                                        statusText = "Чтение текстовых имена для SMS";
                                                                    }
                                                                    Data.UpdateText(ReadConfig.label1, statusText,
                                                                                    TypWindows.None);

                                                                    // 8 bytes: byte 4 = 2, code 141, row number in byte
                                                                    // 6, checksum in byte 7. A row above 255 keeps only
                                                                    // its low byte through the cast.
                                                                    AdrressRecord[0] = (Byte) 170;
                                                                    AdrressRecord[1] = (Byte) 0;
                                                                    AdrressRecord[2] = (Byte) 50;
                                                                    AdrressRecord[3] =
                                                                        (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                    AdrressRecord[4] = (Byte) 2;
                                                                    AdrressRecord[5] = (Byte) 141;

                                                                    AdrressRecord[6] = (Byte) State.nNumberSh;

                                                                    AdrressRecord[7] = (Byte) 0;
                                                                    AdrressRecord[7] =
                                                                        (Byte) Data.GetCrc(AdrressRecord);
                                                                    if (serialPort1.IsOpen)
                                                                    {
                                                                        serialPort1.Write(AdrressRecord, 0,
                                                                                          AdrressRecord.Length);
                                                                    }
                                                                    // On GM6 the next row waits for the idle delay.
                                                                    // Elsewhere bLoadConfig stays set, and each accepted
                                                                    // data frame sends a request for the current row.
                                                                    if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                    {
                                                                        State.bLoadConfigDelay = true;
                                                                        State.bLoadConfig = false;
                                                                        lCounter = 0;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Key save for the BPO device. Each step sends one
                                                        // 144 write for slot nNumberSh, nNumberImemTM taken
                                                        // from ListDataGrid[6], then hands over to
                                                        // bGetKeyFromBPODevice.
                                                        if (State.bSaveBPOTM)
                                                        {
                                                            if (bData)
                                                            {
                                                                // The step ends once nNumberImemTM has moved past 1
                                                                // with nNumberSh at least 1. bSaveBPO starts it at
                                                                // 1, 1, so a key text that Data.KeyToInt rejects in
                                                                // the first slot moves nNumberImemTM to 2, and the
                                                                // next pass ends it. Ending sets bResstDevice, so
                                                                // the frame kept by the continue is answered with a
                                                                // reset request.
                                                                if (State.nNumberSh >= 1 && State.nNumberImemTM > 1)
                                                                {
                                                                    State.bSaveBPOTM = false;
                                                                    State.bResstDevice = true;
                                                                    Data.ClearFindKeyTm();
                                                                    Control.DialogForm(ReadConfig, StatusDialog.OK,
                                                                                       "", null);
                                                                    continue;
                                                                }
                                                                else
                                                                {
                                                                    Byte[] buffer1 = new byte[16];
                                                                    string key = null;
                                                                    Byte[] keyBytes = new byte[6];

                                                                    // m_Grid is pointed at ListDataGrid[6], the first
                                                                    // key table, before the cell is read.
                                                                    m_Grid = ListDataGrid[6];

                                                                    // The cell at row nNumberImemTM - 1 and column
                                                                    // nNumberSh - 1 holds a Passport when a key is
                                                                    // entered; any other value leaves key null.
                                                                    Passport m_Passport =
                                                                        m_Grid.Rows[State.nNumberImemTM - 1].Cells[
                                                                            State.nNumberSh - 1].Value as Passport;
                                                                    if (m_Passport != null)
                                                                    {
                                                                        key = m_Passport.Number.ToString();
                                                                    }

                                                                    // A key that Data.KeyToInt cannot convert is
                                                                    // skipped: nNumberImemTM advances, wrapping after 8
                                                                    // to row 1 of the next column. The continue handles
                                                                    // the same frame again for the new slot without
                                                                    // sending anything.
                                                                    if (!Data.KeyToInt(key, ref keyBytes))
                                                                    {
                                                                        State.nNumberImemTM++;
                                                                        if (State.nNumberImemTM > 8)
                                                                        {
                                                                            State.nNumberImemTM = 1;
                                                                            State.nNumberSh++;
                                                                        }
                                                                        continue;
                                                                    }
                                                                    else
                                                                    {
                                                                        buffer1[0] = (Byte) 170;
                                                                        buffer1[1] = (Byte) 0;
                                                                        buffer1[2] = (Byte) 50;
                                                                        buffer1[3] =
                                                                            (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                        // 16 bytes: byte 4 = 10, code 144, slot address and
                                                                        // row in bytes 6 and 7, 1 in byte 8, six key bytes,
                                                                        // checksum in byte 15.
                                                                        buffer1[4] = (Byte) 10;
                                                                        buffer1[5] = (Byte) 144;

                                                                        buffer1[6] = (Byte) (State.nNumberSh +
                                                                                             State.offsetForSaveKey);
                                                                        buffer1[7] = (Byte) State.nNumberImemTM;

                                                                        buffer1[8] = (Byte) 1;

                                                                        // The six key bytes are sent in reverse order of
                                                                        // keyBytes, with keyBytes[5] first.
                                                                        buffer1[9] = keyBytes[5];
                                                                        buffer1[10] = keyBytes[4];
                                                                        buffer1[11] = keyBytes[3];
                                                                        buffer1[12] = keyBytes[2];
                                                                        buffer1[13] = keyBytes[1];
                                                                        buffer1[14] = keyBytes[0];

                                                                        buffer1[15] = (Byte) 0;

                                                                        // The key is recorded with Data.SetKeyTM under the
                                                                        // same zero-based row and column before sending.
                                                                        // Data.GetKeyTM reads these records back when keys
                                                                        // are compared during the key save.
                                                                        Data.SetKeyTM(State.nNumberImemTM - 1,
                                                                                      State.nNumberSh - 1, key);

                                                                        buffer1[15] = (Byte) Data.GetCrc(buffer1);

                                                                        if (serialPort1.IsOpen)
                                                                        {
                                                                            serialPort1.Write(buffer1, 0, buffer1.Length);
                                                                        }
                                                                        // Control passes to bGetKeyFromBPODevice, whose
                                                                        // block sends the 155 request for this slot on each
                                                                        // accepted data frame.
                                                                        State.bGetKeyFromBPODevice = true;
                                                                        State.bSaveBPOTM = false;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // The key save compares each grid slot with the key
                                                        // recorded by Data.SetKeyTM and sends a delete
                                                        // (145), a write (144) or only an acknowledgement.
                                                        // It reads m_Grid, which the end of bSaveConfig
                                                        // points at ListDataGrid[6] and the table switch
                                                        // below moves to ListDataGrid[7].
                                                        if (State.bSaveKeyTM)
                                                        {
                                                            if (bData)
                                                            {
                                                                Byte[] buffer1 = new byte[16];
                                                                // End test: the second table uses offset 33, so
                                                                // nNumberSh = 30 gives 63 > 62. The first table
                                                                // reaches the switch below at column 31, long before
                                                                // 62.
                                                                if (State.offsetForSaveKey + State.nNumberSh > 62)
                                                                {
                                                                    // Both marker fields go back to 0 here; the reset
                                                                    // block reuses nSaveOldStateIndexSensor125 as its
                                                                    // count of reset requests.
                                                                    State.nSaveOldStateIndexSensor125 = 0;
                                                                    State.nSaveOldStateIndexDevice125 = 0;
                                                                    State.bSaveFullConfig = false;
                                                                    // bResstDevice makes the frame kept by the continue
                                                                    // be answered with a reset request on the next pass.
                                                                    State.bResstDevice = true;
                                                                    State.bSaveKeyTM = false;
                                                                    Data.ClearFindKeyTm();
                                                                    State.bOpenWindow = false;
                                                                    Data.UpdateText(ReadConfig.label1,
                                                                                    "Настройки сохранены",
                                                                                    TypWindows.Generalplus);
                                                                    Control.DialogForm(ReadConfig, StatusDialog.Correct, "",
                                                                                       ReadConfig.button1);

                                                                    Data.
                                                                        UpdateProgressBar(
                                                                        ReadConfig.progressBar1,
                                                                        ReadConfig.progressBar1.
                                                                            Maximum - 1);
                                                                    Control.SetActionControlButton(toolStrip1,
                                                                                                   TypWindows.
                                                                                                       Generalplus,
                                                                                                   false);
                                                                    if (CSettingProgramm.GetTypeProgram() ==
                                                                        TypeProgramm.Grib)
                                                                    {
                                                                        Control.DialogForm(ReadConfig,
                                                                                           StatusDialog.OK, "", null);
                                                                    }
                                                                    // Sleeps 100 ms on the serial event thread before
                                                                    // the frame is handled again.
                                                                    Thread.Sleep(100);
                                                                    continue;
                                                                }
                                                                string status = null;

                                                                if (State.offsetForSaveKey == 0)
                                                                {
                                                                    status = "Сохранение ключей ТМ";
                                                                }
                                                                else if (State.offsetForSaveKey == 33)
                                                                {
                                                                    status = "Параметры Портов Доступа";
                                                                }

                                                                // Past column 30 of the first table the save moves
                                                                // to the second: m_Grid becomes ListDataGrid[7],
                                                                // column and row restart at 1, and offsetForSaveKey
                                                                // becomes 33.
                                                                if (State.offsetForSaveKey == 0 && State.nNumberSh > 30)
                                                                {
                                                                    m_Grid = null;

                                                                    State.nNumberSh = 1;
                                                                    State.nNumberImemTM = 1;
                                                                    State.offsetForSaveKey = 33;
                                                                    m_Grid = ListDataGrid[7];
                                                                }

                                                                // Hidden cells are slots the panel does not have.
                                                                // They are skipped by moving to the next zone, and
                                                                // the frame is acknowledged and removed, so the next
                                                                // one from the device drives the next slot.
                                                                if (!m_Grid.Rows[State.nNumberImemTM - 1].Cells[
                                                                    State.nNumberSh - 1].Visible)
                                                                {
                                                                    // Only the column moves; nNumberImemTM keeps its
                                                                    // value, so the next slot is the same row of the
                                                                    // next column.
                                                                    State.nNumberSh++;
                                                                    State.lShowRecord++;

                                                                    Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                           State.lShowRecord);

                                                                    Data.CrcOk(ref Port.ArrayOk);

                                                                    if (ReadInfo.Count > 0)
                                                                    {
                                                                        ReadInfo.RemoveRange(0, length + 6);
                                                                    }
                                                                    // With a closed port the frame is still removed, and
                                                                    // only the acknowledgement is skipped.
                                                                    if (!serialPort1.IsOpen)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    serialPort1.Write(Port.ArrayOk, 0,
                                                                                      Port.ArrayOk.Length);
                                                                    continue;
                                                                }

                                                                Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                       State.lShowRecord);

                                                                Data.UpdateText(ReadConfig.label1, status,
                                                                                TypWindows.Generalplus);

                                                                String strKeyTM = null;
                                                                String strOldKeyTM = null;
                                                                bool bFindKeyTm = false;

                                                                // strKeyTM stays null when the cell holds no
                                                                // Passport.
                                                                Passport m_Passport =
                                                                    m_Grid.Rows[State.nNumberImemTM - 1].Cells[
                                                                        State.nNumberSh - 1].Value as Passport;
                                                                if (m_Passport != null)
                                                                {
                                                                    strKeyTM = m_Passport.Number.ToString();
                                                                }

                                                                // The two markers remember the last slot searched,
                                                                // so Data.FindKeyTM runs once per slot even when the
                                                                // same slot is handled over several frames.
                                                                // bSaveConfig sets them to -1, which matches no
                                                                // position, so the first slot is searched.
                                                                if (State.nSaveOldStateIndexSensor125 !=
                                                                    State.nNumberImemTM
                                                                    ||
                                                                    State.nSaveOldStateIndexDevice125 !=
                                                                    State.nNumberSh)
                                                                {
                                                                    bFindKeyTm = Data.FindKeyTM(strKeyTM,
                                                                                                State.nNumberImemTM - 1,
                                                                                                State.nNumberSh - 1);
                                                                    // When Data.FindKeyTM returns true, the key is taken
                                                                    // out of this slot: the text becomes null and the
                                                                    // grid cell is emptied, so the steps below treat the
                                                                    // slot as having no key.
                                                                    if (bFindKeyTm)
                                                                    {
                                                                        strKeyTM = null;
                                                                        m_Grid.Rows[State.nNumberImemTM - 1].Cells[
                                                                            State.nNumberSh - 1].Value = null;
                                                                    }
                                                                    State.nSaveOldStateIndexSensor125 = State.
                                                                        nNumberImemTM;
                                                                    State.nSaveOldStateIndexDevice125 =
                                                                        State.nNumberSh;
                                                                }

                                                                // The key last recorded for this slot by
                                                                // Data.SetKeyTM; comparing it with the grid text
                                                                // decides what is sent.
                                                                strOldKeyTM = Data.GetKeyTM(State.nNumberImemTM - 1,
                                                                                            State.nNumberSh - 1);

                                                                // Unchanged slot, including two nulls: the position
                                                                // advances, wrapping after row 8 to the next column,
                                                                // and the frame is acknowledged without a key
                                                                // request.
                                                                if (strKeyTM == strOldKeyTM)
                                                                {
                                                                    State.nNumberImemTM++;
                                                                    if (State.nNumberImemTM > 8)
                                                                    {
                                                                        State.nNumberImemTM = 1;
                                                                        State.nNumberSh++;
                                                                    }
                                                                    State.lShowRecord++;

                                                                    Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                           State.lShowRecord);

                                                                    Data.CrcOk(ref Port.ArrayOk);

                                                                    if (serialPort1.IsOpen)
                                                                    {
                                                                        serialPort1.Write(Port.ArrayOk, 0,
                                                                                          Port.ArrayOk.Length);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // A delete is sent when the grid slot is empty but a
                                                                    // key is recorded, or when both hold different keys.
                                                                    // The record is cleared now and the position is not
                                                                    // advanced, so when the save comes back to this slot
                                                                    // there is no recorded key and the new one is
                                                                    // written: old "A" and new "B" give first 145, then
                                                                    // 144.
                                                                    if ((String.IsNullOrEmpty(strKeyTM) &&
                                                                         !String.IsNullOrEmpty(strOldKeyTM))
                                                                        ||
                                                                        (strKeyTM != strOldKeyTM &&
                                                                         !String.IsNullOrEmpty(strOldKeyTM) &&
                                                                         !String.IsNullOrEmpty(strKeyTM)))
                                                                    {
                                                                        // 9 bytes: byte 4 = 3, code 145, slot address in
                                                                        // byte 6, row in byte 7, checksum in byte 8.
                                                                        Byte[] deleteRequest = new byte[9];

                                                                        deleteRequest[0] = (Byte) 170;
                                                                        deleteRequest[1] = (Byte) 0;
                                                                        deleteRequest[2] = (Byte) 50;
                                                                        deleteRequest[3] =
                                                                            (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                        deleteRequest[4] = (Byte) 3;
                                                                        deleteRequest[5] = (Byte) 145;

                                                                        deleteRequest[6] = (Byte) (State.nNumberSh +
                                                                                             State.offsetForSaveKey);
                                                                        deleteRequest[7] = (Byte) State.nNumberImemTM;

                                                                        deleteRequest[8] = (Byte) 0;
                                                                        // The record for the slot is cleared before sending,
                                                                        // so Data.GetKeyTM returns null for it afterwards.
                                                                        Data.SetKeyTM(State.nNumberImemTM - 1,
                                                                                      State.nNumberSh - 1, null);

                                                                        deleteRequest[8] = (Byte) Data.GetCrc(deleteRequest);
                                                                        if (serialPort1.IsOpen)
                                                                        {
                                                                            serialPort1.Write(deleteRequest, 0,
                                                                                              deleteRequest.Length);
                                                                            // The PC program type logs each delete with the old
                                                                            // key, the column and the row.
                                                                            if (CSettingProgramm.GetTypeProgram() ==
                                                                                TypeProgramm.PcProgramm)
                                                                            {
                                                                                CError.WriteProtocolFile(
                                                                                    " Удаление ключа ТМ " + strOldKeyTM
                                                                                    + " ШС" +
                                                                                    State.nNumberSh.ToString() +
                                                                                    " ТМ" +
                                                                                    State.nNumberImemTM.ToString());
                                                                            }
                                                                            // The hand-off flags are set only when the port is
                                                                            // open. With a closed port bSaveKeyTM stays set, and
                                                                            // the next frame compares this slot again against
                                                                            // the now empty record.
                                                                            State.bGetKeyFromDevice = true;
                                                                            State.bSaveKeyTM = false;
                                                                            // bDeleteKeyTM is raised only on this delete path.
                                                                            State.bDeleteKeyTM = true;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // The recorded key is empty and the grid holds one:
                                                                        // the key is converted and written.
                                                                        Byte[] keyBytes = new byte[6];

                                                                        // An unconvertible key text is skipped without an
                                                                        // acknowledgement: the position advances and the
                                                                        // continue handles the same frame again for the next
                                                                        // slot.
                                                                        if (!Data.KeyToInt(strKeyTM, ref keyBytes))
                                                                        {
                                                                            State.nNumberImemTM++;
                                                                            if (State.nNumberImemTM > 8)
                                                                            {
                                                                                State.nNumberImemTM = 1;
                                                                                State.nNumberSh++;
                                                                            }
                                                                            continue;
                                                                        }

                                                                        buffer1[0] = (Byte) 170;
                                                                        buffer1[1] = (Byte) 0;
                                                                        buffer1[2] = (Byte) 50;
                                                                        buffer1[3] =
                                                                            (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                        buffer1[4] = (Byte) 10;
                                                                        buffer1[5] = (Byte) 144;

                                                                        buffer1[6] = (Byte) (State.nNumberSh +
                                                                                             State.offsetForSaveKey);
                                                                        buffer1[7] = (Byte) State.nNumberImemTM;

                                                                        // Byte 8 is 1 in every 144 write built here.
                                                                        buffer1[8] = (Byte) 1;

                                                                        buffer1[9] = keyBytes[5];
                                                                        buffer1[10] = keyBytes[4];
                                                                        buffer1[11] = keyBytes[3];
                                                                        buffer1[12] = keyBytes[2];
                                                                        buffer1[13] = keyBytes[1];
                                                                        buffer1[14] = keyBytes[0];

                                                                        buffer1[15] = (Byte) 0;

                                                                        // Recorded before sending, so the next comparison
                                                                        // for this slot finds the new key.
                                                                        Data.SetKeyTM(State.nNumberImemTM - 1,
                                                                                      State.nNumberSh - 1, strKeyTM);

                                                                        buffer1[15] = (Byte) Data.GetCrc(buffer1);

                                                                        if (!bFindKeyTm)
                                                                        {
                                                                            if (serialPort1.IsOpen)
                                                                            {
                                                                                serialPort1.Write(buffer1, 0,
                                                                                                  buffer1.Length);
                                                                                if (CSettingProgramm.GetTypeProgram() ==
                                                                                    TypeProgramm.PcProgramm)
                                                                                {
                                                                                    String strKey = null;

                                                                                    // The logged key is bytes 9 to 15 in hexadecimal
                                                                                    // without padding, so it ends with the checksum
                                                                                    // byte; for example 0x0A followed by 0x1F prints as
                                                                                    // "a1f".
                                                                                    for (int i = 9;
                                                                                         i < buffer1.Length; i++)
                                                                                    {
                                                                                        strKey += Convert.ToString(
                                                                                            buffer1[i],
                                                                                            16);
                                                                                    }
                                                                                    CError.WriteProtocolFile(
                                                                                        " Сохранение ключа ТМ " + strKey
                                                                                        + " ШС" +
                                                                                        State.nNumberSh.ToString()
                                                                                        + " ТМ" +
                                                                                        State.nNumberImemTM.
                                                                                            ToString());
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            Data.CrcOk(ref Port.ArrayOk);

                                                                            Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                                   State.lShowRecord);
                                                                            if (serialPort1.IsOpen)
                                                                            {
                                                                                serialPort1.Write(Port.ArrayOk, 0,
                                                                                                  Port.ArrayOk.Length);
                                                                            }
                                                                        }
                                                                        // After a write, control passes to
                                                                        // bGetKeyFromDevice; bSaveKeyTM is cleared even when
                                                                        // the port is closed.
                                                                        State.bGetKeyFromDevice = true;
                                                                        State.bSaveKeyTM = false;
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Row save for the BPO device with code 140. After
                                                        // the last row, 129, it moves to the BPO key save at
                                                        // slot 1, 1, and the continue lets the kept frame
                                                        // start it on the next pass.
                                                        if (State.bSaveBPO)
                                                        {
                                                            if (bData)
                                                            {
                                                                if (State.nNumberSh > 129)
                                                                {
                                                                    State.bSaveBPO = false;
                                                                    State.bSaveBPOTM = true;

                                                                    State.nNumberSh = 1;
                                                                    State.nNumberImemTM = 1;
                                                                    continue;
                                                                }
                                                                else
                                                                {
                                                                    Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                           State.lShowRecord);
                                                                    string status = "Сохранение настроек";
                                                                    // 24 bytes: byte 4 = 18, code 140, row number in
                                                                    // byte 6, payload in bytes 7 to 22 and checksum in
                                                                    // byte 23. Rows that match no branch below send
                                                                    // zeros in bytes 7 to 22.
                                                                    Byte[] buffer1 = new byte[24];

                                                                    buffer1[0] = (Byte) 170;
                                                                    buffer1[1] = (Byte) 0;
                                                                    buffer1[2] = (Byte) 50;
                                                                    buffer1[3] =
                                                                        (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                    buffer1[4] = (Byte) 18;
                                                                    buffer1[5] = (Byte) 140;

                                                                    buffer1[6] = (Byte) State.nNumberSh;

                                                                    buffer1[8] = (Byte) 0;
                                                                    buffer1[7] = (Byte) 0;

                                                                    buffer1[9] = (Byte) 0; ;
                                                                    buffer1[10] = (Byte) 0;
                                                                    buffer1[11] = (Byte) 0;
                                                                    buffer1[12] = (Byte) 0;
                                                                    buffer1[13] = (Byte) 0;
                                                                    buffer1[14] = (Byte) 0;
                                                                    buffer1[15] = (Byte) 0;
                                                                    buffer1[16] = (Byte) 0;
                                                                    buffer1[17] = (Byte) 0;
                                                                    buffer1[18] = (Byte) 0;
                                                                    buffer1[19] = (Byte) 0;
                                                                    buffer1[20] = (Byte) 0;
                                                                    buffer1[21] = (Byte) 0;
                                                                    buffer1[22] = (Byte) 0;
                                                                    buffer1[23] = (Byte) 0;

                                                                    // Row 40 sends fixed values: 30, 0, 4, 0, 3 and then
                                                                    // zeros in bytes 7 to 14.
                                                                    if (State.nNumberSh == 40)
                                                                    {
                                                                        buffer1[7] = (Byte) 30;
                                                                        buffer1[8] = (Byte) 0;

                                                                        buffer1[9] = (Byte) 4;
                                                                        buffer1[10] = (Byte) 0;
                                                                        buffer1[11] = (Byte) 3;
                                                                        buffer1[12] = (Byte) 0;
                                                                        buffer1[13] = (Byte) 0;
                                                                        buffer1[14] = (Byte) 0;
                                                                    }
                                                                    else if (State.nNumberSh >= 0 && State.nNumberSh < 30)
                                                                    {
                                                                        // Rows 0 to 29 carry only the code from
                                                                        // Data.GetCodeTypeSH for that row.
                                                                        buffer1[7] =
                                                                            (Byte) Data.GetCodeTypeSH(State.nNumberSh);
                                                                    }

                                                                    else if (State.nNumberSh == 32)
                                                                    {
                                                                        // Row 32 sends 0 in byte 10 and 255 in bytes 11 to
                                                                        // 14.
                                                                        buffer1[10] = (Byte) 0;
                                                                        buffer1[11] = (Byte) 255;
                                                                        buffer1[12] = (Byte) 255;
                                                                        buffer1[13] = (Byte) 255;
                                                                        buffer1[14] = (Byte) 255;
                                                                    }
                                                                    else if (State.nNumberSh >= 42 && State.nNumberSh < 46)
                                                                    {
                                                                        // Rows 42 to 45 send the key type code for index
                                                                        // nNumberSh - 42, that is 0 to 3.
                                                                        buffer1[7] =
                                                                            (Byte) Data.GetCodeTypeKey(State.nNumberSh -
                                                                                                       42);
                                                                    }
                                                                    else if (State.nNumberSh >= 78 && State.nNumberSh < 81)
                                                                    {
                                                                        // Rows 78 to 80 send the relay type code for index 0
                                                                        // to 2.
                                                                        buffer1[7] =
                                                                            (Byte)
                                                                            Data.GetCodeTypeRelay(State.nNumberSh - 78);
                                                                    }
                                                                    else if (State.nNumberSh == 129)
                                                                    {
                                                                        // Only row 129 falls in this range, so the index is
                                                                        // 0 and byte 9 is 51.
                                                                        buffer1[7] =
                                                                            (Byte)
                                                                            Data.GetCodeTypeDeviceInputLine(
                                                                                State.nNumberSh - 129);

                                                                        buffer1[8] = (Byte) 0;
                                                                        buffer1[9] = (Byte) (51 + (State.nNumberSh - 129));
                                                                        // Byte 10 is 0 for a GSM line and 4 for any other
                                                                        // type.
                                                                        buffer1[10] = (Byte)
                                                                                      (Data.
                                                                                          GetTypeDeviceInputLine(
                                                                                              State.nNumberSh - 129) ==
                                                                                       TypeDeviceInputLineGMV2.GSM
                                                                                           ? 0
                                                                                           : 4);
                                                                        buffer1[11] = (Byte) 255;
                                                                        buffer1[12] = (Byte) 255;
                                                                        buffer1[13] = (Byte) 255;
                                                                        buffer1[14] = (Byte) 255;
                                                                    }

                                                                    Data.UpdateText(ReadConfig.label1, status,
                                                                                    TypWindows.Generalplus);

                                                                    // The checksum covers the whole array while byte 23
                                                                    // is still zero.
                                                                    buffer1[23] = (Byte) Data.GetCrc(buffer1);
                                                                    if (serialPort1.IsOpen)
                                                                    {
                                                                        serialPort1.Write(buffer1, 0, buffer1.Length);
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        if (State.bSaveConfigReg)
                                                        {
                                                            if (bData)
                                                            {
                                                                // The register save ends after row 40. bResstDevice
                                                                // is set and the frame is acknowledged; there is no
                                                                // removal before the continue, so the next pass
                                                                // handles the frame again and sends the reset
                                                                // request.
                                                                if (State.nNumberSh > 40)
                                                                {
                                                                    State.bSaveConfigReg = false;
                                                                    State.bResstDevice = true;
                                                                    Data.CrcOk(ref Port.ArrayOk);

                                                                    if (!serialPort1.IsOpen)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    serialPort1.Write(Port.ArrayOk, 0,
                                                                                      Port.ArrayOk.Length);
                                                                    continue;
                                                                }
                                                                else
                                                                {
                                                                    // Progress is drawn on ReadConfig.progressBar1 with
                                                                    // the Log update kind.
                                                                    Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                           State.lShowRecord, TypeUpdateProgressBar.Log);
                                                                    string status = "Сохранение настроек";

                                                                    Byte[] buffer1 = new byte[24];
                                                                    buffer1[0] = (Byte) 170;
                                                                    buffer1[1] = (Byte) 0;
                                                                    buffer1[2] = (Byte) 50;
                                                                    buffer1[3] =
                                                                        (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                    buffer1[4] = (Byte) 18;
                                                                    buffer1[5] = (Byte) 140;

                                                                    buffer1[6] = (Byte) State.nNumberSh;

                                                                    buffer1[8] = (Byte) 0;
                                                                    // Rows other than 1 and 40 send 1 in byte 7 and
                                                                    // zeros elsewhere.
                                                                    buffer1[7] = (Byte) 1;

                                                                    buffer1[9] = (Byte) 0; ;
                                                                    buffer1[10] = (Byte) 0;
                                                                    buffer1[11] = (Byte) 0;
                                                                    buffer1[12] = (Byte) 0;
                                                                    buffer1[13] = (Byte) 0;
                                                                    buffer1[14] = (Byte) 0;
                                                                    buffer1[15] = (Byte) 0;
                                                                    buffer1[16] = (Byte) 0;
                                                                    buffer1[17] = (Byte) 0;
                                                                    buffer1[18] = (Byte) 0;
                                                                    buffer1[19] = (Byte) 0;
                                                                    buffer1[20] = (Byte) 0;
                                                                    buffer1[21] = (Byte) 0;
                                                                    buffer1[22] = (Byte) 0;
                                                                    buffer1[23] = (Byte) 0;
                                                                    // Row 1 is turned into row 40 here, so a save that
                                                                    // starts at 1 sends row 40 first, with ListData[0]
                                                                    // in byte 7 and 4 in byte 9.
                                                                    if (State.nNumberSh == 1 || State.nNumberSh == 40)
                                                                    {
                                                                        State.nNumberSh = 40;

                                                                        buffer1[6] = (Byte) State.nNumberSh;
                                                                        buffer1[7] = (Byte) ListData[0];
                                                                        buffer1[8] = (Byte) 0;

                                                                        buffer1[9] = (Byte) 4;
                                                                        buffer1[10] = (Byte) 0;
                                                                        buffer1[11] = (Byte) 0;
                                                                        buffer1[12] = (Byte) 0;
                                                                        buffer1[13] = (Byte) 0;
                                                                        buffer1[14] = (Byte) 0;
                                                                    }
                                                                    Data.UpdateText(ReadConfig.label1, status,
                                                                                    TypWindows.Generalplus);

                                                                    buffer1[23] = (Byte) Data.GetCrc(buffer1);
                                                                    if (serialPort1.IsOpen)
                                                                    {
                                                                        serialPort1.Write(buffer1, 0, buffer1.Length);
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Full configuration save: each step sends one 140
                                                        // row built from the grids, then waits through
                                                        // bSaveConfigDelay. After the last row it moves on
                                                        // to the key save.
                                                        if (State.bSaveConfig)
                                                        {
                                                            if (bData)
                                                            {
                                                                // After row m_nMaxRowsSaveOrLoadConfig, the key save
                                                                // starts at slot 1, 1 of ListDataGrid[6], with
                                                                // ClearTm called and both markers at -1 so the first
                                                                // slot is searched. The frame is acknowledged and
                                                                // removed, so the first key step waits for the next
                                                                // frame.
                                                                if (State.nNumberSh > m_nMaxRowsSaveOrLoadConfig)
                                                                {
                                                                    State.bSaveKeyTM = true;
                                                                    State.bSaveConfig = false;
                                                                    State.bSaveConfigDelay = false;

                                                                    State.nNumberSh = 1;
                                                                    State.nNumberImemTM = 1;
                                                                    ClearTm();
                                                                    m_Grid = ListDataGrid[6];

                                                                    State.nSaveOldStateIndexSensor125 = -1;
                                                                    State.nSaveOldStateIndexDevice125 = -1;

                                                                    Data.CrcOk(ref Port.ArrayOk);

                                                                    if (ReadInfo.Count > 0)
                                                                    {
                                                                        ReadInfo.RemoveRange(0, length + 6);
                                                                    }
                                                                    if (!serialPort1.IsOpen)
                                                                    {
                                                                        continue;
                                                                    }
                                                                    serialPort1.Write(Port.ArrayOk, 0,
                                                                                      Port.ArrayOk.Length);
                                                                    continue;
                                                                }
                                                                else
                                                                {
                                                                    Data.UpdateProgressBar(ReadConfig.progressBar1,
                                                                                           State.lShowRecord);

                                                                    // strBits collects the packed bits for the columns
                                                                    // of ListDataGrid[2] and is reused as scratch by
                                                                    // later branches.
                                                                    string status = "Сохранение настроек";
                                                                    String strBits = null;

                                                                    #region BPO;

                                                                    // Fix-ups for columns 0 to ListData[0] - 1 of
                                                                    // ListDataGrid[2] before the bits are packed; they
                                                                    // write back into the grid.
                                                                    if (State.nNumberSh >= 0 &&
                                                                        State.nNumberSh < ListData[0])
                                                                    {
                                                                        // Rows 19 and 20 are capped at 250 in the grid, so
                                                                        // their values fit the single bytes 10 and 11 below.
                                                                        for (int i = 19; i < 21; i++)
                                                                        {
                                                                            if (!String.IsNullOrEmpty(
                                                                                    ListDataGrid[2].Rows[i].Cells[
                                                                                        State.nNumberSh].Value.
                                                                                        ToString()) &&
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[2].Rows[i].
                                                                                        Cells[State.nNumberSh].Value.
                                                                                        ToString(), 10) > 250)
                                                                            {
                                                                                ListDataGrid[2].Rows[i].Cells[
                                                                                    State.nNumberSh].Value = 250;
                                                                            }
                                                                        }

                                                                        // Row 21 is capped at 2500. After it is rounded up
                                                                        // to a multiple of 10 and divided by 10, it gives at
                                                                        // most 250 in byte 12.
                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[2].Rows[21].Cells[
                                                                                    State.nNumberSh].Value.ToString()) &&
                                                                            Convert.ToInt32(
                                                                                ListDataGrid[2].Rows[21].Cells[
                                                                                    State.nNumberSh].Value.ToString(),
                                                                                10) > 2500)
                                                                        {
                                                                            ListDataGrid[2].Rows[21].Cells[
                                                                                State.nNumberSh].Value = 2500;
                                                                        }

                                                                        // Row m_OffsetForSh + 7 becomes true if any of rows
                                                                        // 0 to 7 of dataGridView8 in this column holds a
                                                                        // Passport, and false if none does. The check on i
                                                                        // == 7 is reached only when no earlier row matched.
                                                                        for (int i = 0; i < 8; i++)
                                                                        {
                                                                            Passport m_Passport =
                                                                                dataGridView8.Rows[i].Cells[
                                                                                    State.nNumberSh].Value as Passport;
                                                                            if (m_Passport != null)
                                                                            {
                                                                                ListDataGrid[2].Rows[m_OffsetForSh + 7].
                                                                                    Cells
                                                                                    [State.nNumberSh].Value = true;
                                                                                break;
                                                                            }
                                                                            if (i == 7)
                                                                            {
                                                                                ListDataGrid[2].Rows[m_OffsetForSh + 7].
                                                                                    Cells
                                                                                    [State.nNumberSh].Value = false;
                                                                            }
                                                                        }

                                                                        // For a column whose type text is "Пожарный" and
                                                                        // whose m_IndexHSReboot flag is set, row
                                                                        // m_OffsetForSh + 1 is set to true before packing
                                                                        // and back to false after it.
                                                                        if (Data.GetTypeSHText(State.nNumberSh) ==
                                                                            "Пожарный")
                                                                        {
                                                                            if ((bool)ListDataGrid[2].Rows[
                                                                                m_OffsetForSh +
                                                                                m_IndexHSReboot].Cells
                                                                                    [State.nNumberSh].Value)
                                                                            {
                                                                                ListDataGrid[2].Rows[m_OffsetForSh + 1].
                                                                                    Cells
                                                                                    [State.nNumberSh].Value =
                                                                                    true;
                                                                            }
                                                                        }

                                                                        // For "Технологический" with the m_IndexHSfixation
                                                                        // flag set, row m_OffsetForSh + 1 is set to true
                                                                        // before packing, and the grid keeps that value.
                                                                        if (Data.GetTypeSHText(State.nNumberSh) ==
                                                                            "Технологический")
                                                                        {
                                                                            if (
                                                                                (bool)
                                                                                ListDataGrid[2].Rows[m_OffsetForSh +
                                                                                                     m_IndexHSfixation].
                                                                                    Cells[State.nNumberSh].Value)
                                                                            {
                                                                                ListDataGrid[2].Rows[m_OffsetForSh + 1].
                                                                                    Cells
                                                                                    [State.nNumberSh].Value =
                                                                                    true;
                                                                            }
                                                                        }
                                                                        // Packs rows m_OffsetForSh + 8 down to m_OffsetForSh
                                                                        // + 1 into eight characters, the first row highest.
                                                                        // For example, only row m_OffsetForSh + 1 true gives
                                                                        // "00000001", which becomes 1 in byte 9.
                                                                        for (int i = 9; i > 1; i--)
                                                                        {
                                                                            if ((bool)ListDataGrid[2].Rows[
                                                                                m_OffsetForSh + i -
                                                                                1].Cells[State.nNumberSh].Value)
                                                                            {
                                                                                strBits += 1;
                                                                            }
                                                                            else
                                                                            {
                                                                                strBits += 0;
                                                                            }
                                                                        }

                                                                        // The "Пожарный" override is undone after packing,
                                                                        // so the bit reaches the frame but the cell ends
                                                                        // false.
                                                                        if (Data.GetTypeSHText(State.nNumberSh) ==
                                                                            "Пожарный")
                                                                        {
                                                                            if ((bool)ListDataGrid[2].Rows[
                                                                                m_OffsetForSh +
                                                                                m_IndexHSReboot].Cells
                                                                                    [State.nNumberSh].Value)
                                                                            {
                                                                                ListDataGrid[2].Rows[m_OffsetForSh + 1].
                                                                                    Cells
                                                                                    [State.nNumberSh].Value =
                                                                                    false;
                                                                            }
                                                                        }
                                                                    }

                                                                    #endregion

                                                                    // Only the header, bytes 8 and 9 and bytes 15 to 23
                                                                    // are set here; each row branch fills its own bytes
                                                                    // from 7 to 22.
                                                                    Byte[] buffer1 = new byte[24];
                                                                    buffer1[0] = (Byte) 170;
                                                                    buffer1[1] = (Byte) 0;
                                                                    buffer1[2] = (Byte) 50;
                                                                    buffer1[3] =
                                                                        (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                    buffer1[4] = (Byte) 18;
                                                                    buffer1[5] = (Byte) 140;

                                                                    buffer1[6] = (Byte) State.nNumberSh;

                                                                    buffer1[8] = (Byte) 0;
                                                                    buffer1[9] = (Byte) 0;
                                                                    #region RazdelBlock;

                                                                    buffer1[15] = (Byte) 0;
                                                                    buffer1[16] = (Byte) 0;
                                                                    buffer1[17] = (Byte) 0;
                                                                    buffer1[18] = (Byte) 0;
                                                                    buffer1[19] = (Byte) 0;
                                                                    buffer1[20] = (Byte) 0;
                                                                    buffer1[21] = (Byte) 0;
                                                                    buffer1[22] = (Byte) 0;
                                                                    buffer1[23] = (Byte) 0;

                                                                    #region settingsSH

                                                                    // Row 127 is tested before the column range, so it
                                                                    // sends the value of cell 2 in row 0 of
                                                                    // ListDataGrid[0] even when 127 is below
                                                                    // ListData[0].
                                                                    if (State.nNumberSh == 127)
                                                                    {
                                                                        buffer1[7] =
                                                                            (Byte)
                                                                            Convert.ToInt32(
                                                                                ListDataGrid[0].Rows[0].Cells[2].Value);

                                                                        buffer1[9] = (Byte) 0;
                                                                        buffer1[10] = (Byte) 0;
                                                                        buffer1[11] = (Byte) 0;
                                                                        buffer1[12] = (Byte) 0;
                                                                        buffer1[13] = (Byte) 0;
                                                                        buffer1[14] = (Byte) 0;
                                                                    }
                                                                    else if (State.nNumberSh >= 0 &&
                                                                             State.nNumberSh < ListData[0])
                                                                    {
                                                                        // These bounds are the same as the fix-up block
                                                                        // above, so strBits holds the packed bits of this
                                                                        // column.
                                                                        buffer1[7] =
                                                                            (Byte) Data.GetCodeTypeSH(State.nNumberSh);

                                                                        buffer1[9] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);
                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[2].Rows[19].Cells[
                                                                                    State.nNumberSh].Value.ToString()))
                                                                        {
                                                                            // Rows 19 and 20 go to bytes 10 and 11 as decimal
                                                                            // values; an empty cell sends 0.
                                                                            buffer1[10] =
                                                                                (Byte)
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[2].Rows[19].
                                                                                        Cells[State.nNumberSh].Value.
                                                                                        ToString(), 10);
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[10] = (Byte) 0;
                                                                        }

                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[2].Rows[20].Cells[
                                                                                    State.nNumberSh].Value.ToString()))
                                                                        {
                                                                            buffer1[11] =
                                                                                (Byte)
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[2].Rows[20].
                                                                                        Cells[State.nNumberSh].Value.
                                                                                        ToString(), 10);
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[11] = (Byte) 0;
                                                                        }

                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[2].Rows[21].Cells[
                                                                                    State.nNumberSh].Value.ToString()))
                                                                        {
                                                                            // Row 21 is rounded up to the next multiple of 10,
                                                                            // written back to the grid and sent divided by 10:
                                                                            // 2493 becomes 2500 and sends 250, and 0 sends 0.
                                                                            int value =
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[2].Rows[21].
                                                                                        Cells[State.nNumberSh].Value.
                                                                                        ToString(), 10);
                                                                            while (value % 10 != 0)
                                                                            {
                                                                                value++;
                                                                            }

                                                                            ListDataGrid[2].Rows[21].Cells[
                                                                                State.nNumberSh].Value = value;
                                                                            buffer1[12] =
                                                                                (Byte) (value / 10);
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[12] = 0;
                                                                        }

                                                                        buffer1[13] = (Byte) 0;
                                                                        // Byte 13 stays 0, and byte 14 carries the code from
                                                                        // Data.GetCodeTypeBeep.
                                                                        buffer1[14] =
                                                                            (Byte)
                                                                            Data.GetCodeTypeBeep(State.nNumberSh);
                                                                    }
                                                                        #endregion;

                                                                        #region SectionSettings;

                                                                    else if (State.nNumberSh >= 32 && State.nNumberSh < 36)
                                                                    {
                                                                        // Rows 32 to 35 pack four groups of ListDataGrid[3]
                                                                        // into bytes 11 to 14 through Data.CheckGroup with
                                                                        // column base 32; byte 7 stays 0.
                                                                        Int32 iError = 0;
                                                                        buffer1[10] = (Byte) 0;

                                                                        strBits = Data.CheckGroup(ListDataGrid[3], 1,
                                                                                                  ref iError, 32);
                                                                        buffer1[11] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(ListDataGrid[3], 2,
                                                                                                  ref iError, 32);
                                                                        buffer1[12] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(ListDataGrid[3], 3,
                                                                                                  ref iError, 32);
                                                                        buffer1[13] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(ListDataGrid[3], 4,
                                                                                                  ref iError, 32);
                                                                        buffer1[14] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        // If iError is 1 after the four calls, bytes 10 to
                                                                        // 14 are all sent as 0.
                                                                        if (iError == 1)
                                                                        {
                                                                            buffer1[10] = (Byte) 0;
                                                                            buffer1[11] = (Byte) 0;
                                                                            buffer1[12] = (Byte) 0;
                                                                            buffer1[13] = (Byte) 0;
                                                                            buffer1[14] = (Byte) 0;
                                                                        }
                                                                    }
                                                                        #endregion;

                                                                        #region ConfigBlock;

                                                                    else if (State.nNumberSh == 40)
                                                                    {
                                                                        // Row 40 sends the counts from ListData: byte 7
                                                                        // ListData[0], byte 10 ListData[4] - 4, and bytes 11
                                                                        // and 12 ListData[2] and ListData[3]. For example,
                                                                        // ListData[4] = 36 sends 32.
                                                                        buffer1[7] = (Byte) ListData[0];
                                                                        buffer1[8] = (Byte) 0;

                                                                        buffer1[9] = (Byte) 4;
                                                                        buffer1[10] = (Byte) (ListData[4] - 4);
                                                                        buffer1[11] = (Byte) ListData[2];
                                                                        buffer1[12] = (Byte) ListData[3];
                                                                        buffer1[13] = (Byte) 0;
                                                                        buffer1[14] = (Byte) 0;
                                                                    }
                                                                        #endregion;

                                                                        #region InstallationDelayOportam;

                                                                    else if (State.nNumberSh == 41)
                                                                    {
                                                                        // Row 41 sends two delays from row 0 of
                                                                        // ListDataGrid[8], cells 0 and 1, in whole hundreds:
                                                                        // 350 sends 3, while values below 100 and empty
                                                                        // cells send 0.
                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[8].Rows[0].Cells[
                                                                                    State.nNumberSh - 41].Value.
                                                                                    ToString()))
                                                                        {
                                                                            if (
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[8].Rows[0].Cells[
                                                                                        State.nNumberSh - 41].Value.
                                                                                        ToString()) >= 100)
                                                                            {
                                                                                buffer1[7] = (Byte) (Convert.ToInt32(
                                                                                    ListDataGrid[8].Rows[0].Cells[
                                                                                        State.nNumberSh - 41].Value.
                                                                                        ToString()) /
                                                                                                     100);
                                                                            }
                                                                            else
                                                                            {
                                                                                buffer1[7] = 0;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[7] = 0;
                                                                        }
                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[8].Rows[0].Cells[
                                                                                    State.nNumberSh - 40].Value.
                                                                                    ToString()))
                                                                        {
                                                                            if (
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[8].Rows[0].Cells[
                                                                                        State.nNumberSh - 40].Value.
                                                                                        ToString()) >= 100)
                                                                            {
                                                                                buffer1[8] = (Byte) (Convert.ToInt32(
                                                                                    ListDataGrid[8].Rows[0].Cells[
                                                                                        State.nNumberSh - 40].Value.
                                                                                        ToString()) /
                                                                                                     100);
                                                                            }
                                                                            else
                                                                            {
                                                                                buffer1[8] = 0; ;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[8] = 0; ;
                                                                        }
                                                                    }
                                                                        #endregion;

                                                                        #region SettingsKeyElectronic;

                                                                    else if (State.nNumberSh >= 42 &&
                                                                             State.nNumberSh < 42 + ListData[4])
                                                                    {
                                                                        // Key rows start at 42 and run for ListData[4]
                                                                        // columns. This range is tested before the relay
                                                                        // range, so a ListData[4] above 36 makes rows from
                                                                        // 78 on go out as key rows.
                                                                        buffer1[7] =
                                                                            (Byte)
                                                                            Data.GetCodeTypeKey(State.nNumberSh - 42);

                                                                        buffer1[8] = (Byte) 0;
                                                                        buffer1[9] = (Byte) 0;
                                                                        // Byte 10 is 0x20 when the flag cell is true. On GM6
                                                                        // the flag row is State.usOffsetForShKeyGM - 1;
                                                                        // otherwise it is CData.RowFlagKey.
                                                                        buffer1[10] =
                                                                            (Byte)
                                                                            ((bool)
                                                                             ListDataGrid[5].Rows[
                                                                                 m_eManualTypeDeviceGM ==
                                                                                 TypeDeviceGM.GM6
                                                                                     ? State.usOffsetForShKeyGM - 1
                                                                                     : CData.RowFlagKey].Cells[State.nNumberSh - 42]
                                                                                 .Value
                                                                                 ? 0x20
                                                                                 : 0);
                                                                        // Bytes 11 to 14 are the four groups from
                                                                        // Data.CheckGroup over ListDataGrid[5], with column
                                                                        // base 42 and row offset State.usOffsetForShKeyGM.
                                                                        Int32 iError = 0;

                                                                        strBits = Data.CheckGroup(ListDataGrid[5], 1,
                                                                                                  ref iError, 42,
                                                                                                  State.usOffsetForShKeyGM);
                                                                        buffer1[11] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(ListDataGrid[5], 2,
                                                                                                  ref iError, 42,
                                                                                                  State.usOffsetForShKeyGM);
                                                                        buffer1[12] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(ListDataGrid[5], 3,
                                                                                                  ref iError, 42,
                                                                                                  State.usOffsetForShKeyGM);
                                                                        buffer1[13] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(ListDataGrid[5], 4,
                                                                                                  ref iError, 42,
                                                                                                  State.usOffsetForShKeyGM);
                                                                        buffer1[14] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        // Each key has two address bytes in
                                                                        // m_aAdressDeviceRelay, at index (nNumberSh - 42) *
                                                                        // 2 and the one after; row 45 uses 6 and 7. Byte 17
                                                                        // repeats the row number only when both are
                                                                        // non-zero.
                                                                        buffer1[15] =
                                                                            (Byte)
                                                                            m_aAdressDeviceRelay[
                                                                                (State.nNumberSh - 42) * 2];
                                                                        buffer1[16] =
                                                                            (Byte)
                                                                            m_aAdressDeviceRelay[
                                                                                (State.nNumberSh - 42) * 2 + 1];
                                                                        if (buffer1[15] != 0 && buffer1[16] != 0)
                                                                        {
                                                                            buffer1[17] = (Byte) State.nNumberSh;
                                                                        }
                                                                    }
                                                                        #endregion;

                                                                        #region SettingsRelay;

                                                                    else if (State.nNumberSh >= 78 &&
                                                                             State.nNumberSh < 78 + ListData[1])
                                                                    {
                                                                        // Relay rows start at 78 and run for ListData[1]
                                                                        // columns of ListDataGrid[4], indexed by nNumberSh -
                                                                        // 78.
                                                                        buffer1[7] =
                                                                            (Byte)
                                                                            Data.GetCodeTypeRelay(State.nNumberSh - 78);

                                                                        // Rows 9 and 10 go to bytes 8 and 9; an empty cell
                                                                        // sends 0 and is also set to 0 in the grid.
                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[4].Rows[9].Cells[
                                                                                    State.nNumberSh - 78].Value.
                                                                                    ToString()))
                                                                        {
                                                                            buffer1[8] =
                                                                                (Byte)
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[4].Rows[9].
                                                                                        Cells[State.nNumberSh - 78].
                                                                                        Value.ToString(), 10);
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[8] = (Byte) 0;
                                                                            ListDataGrid[4].Rows[9].Cells[
                                                                                State.nNumberSh - 78].Value = 0;
                                                                        }
                                                                        if (
                                                                            !String.IsNullOrEmpty(
                                                                                ListDataGrid[4].Rows[10].Cells[
                                                                                    State.nNumberSh - 78].Value.
                                                                                    ToString()))
                                                                        {
                                                                            buffer1[9] =
                                                                                (Byte)
                                                                                Convert.ToInt32(
                                                                                    ListDataGrid[4].Rows[10].
                                                                                        Cells[State.nNumberSh - 78].
                                                                                        Value.ToString(), 10);
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[9] = (Byte) 0;
                                                                            ListDataGrid[4].Rows[10].Cells[
                                                                                State.nNumberSh - 78].Value = 0;
                                                                        }

                                                                        // Byte 10 is 0x20 when the CData.RowLevelRelay cell
                                                                        // is true.
                                                                        buffer1[10] =
                                                                            (Byte)
                                                                            ((bool)
                                                                             ListDataGrid[4].Rows[CData.RowLevelRelay].Cells[
                                                                                 State.nNumberSh - 78].Value
                                                                                 ? 0x20
                                                                                 : 0);

                                                                        // Bytes 11 to 14 are the four groups over
                                                                        // ListDataGrid[4] with column base 78 and row offset
                                                                        // State.usOffsetForShReleayGM.
                                                                        Int32 iError = 0;

                                                                        strBits =
                                                                            Data.CheckGroup(ListDataGrid[4], 1,
                                                                                            ref iError, 78,
                                                                                            State.usOffsetForShReleayGM);
                                                                        buffer1[11] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits =
                                                                            Data.CheckGroup(ListDataGrid[4], 2,
                                                                                            ref iError, 78,
                                                                                            State.usOffsetForShReleayGM);
                                                                        buffer1[12] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits =
                                                                            Data.CheckGroup(ListDataGrid[4], 3,
                                                                                            ref iError, 78,
                                                                                            State.usOffsetForShReleayGM);
                                                                        buffer1[13] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits =
                                                                            Data.CheckGroup(ListDataGrid[4], 4,
                                                                                            ref iError, 78,
                                                                                            State.usOffsetForShReleayGM);
                                                                        buffer1[14] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);
                                                                    }
                                                                        #endregion;

                                                                        #region ConfigExtensionDevice;

                                                                    else if (State.nNumberSh >= 129 &&
                                                                             State.nNumberSh < 160)
                                                                    {
                                                                        // Rows 129 to 159 describe added devices indexed by
                                                                        // nNumberSh - 129. Byte 9 is 51 plus that index, so
                                                                        // row 131 sends 53; byte 10 is 0 for GSM and 4
                                                                        // otherwise.
                                                                        buffer1[7] =
                                                                            (Byte)
                                                                            Data.GetCodeTypeDeviceInputLine(
                                                                                State.nNumberSh - 129);

                                                                        buffer1[8] = (Byte) 0;
                                                                        buffer1[9] = (Byte) (51 + (State.nNumberSh - 129));
                                                                        buffer1[10] =
                                                                            (Byte)
                                                                            (Data.
                                                                                 GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                             TypeDeviceInputLineGMV2.GSM
                                                                                 ? 0
                                                                                 : 4);

                                                                        // Stop marks the device types whose groups are not
                                                                        // sent. offsetForColumn is the column base passed to
                                                                        // Data.CheckGroup: 129, unless PortAccess changes it
                                                                        // to 130.
                                                                        DataGridView m_GridView = null;
                                                                        bool Stop = false;
                                                                        Int32 offsetForSH = 0;
                                                                        Int32 offsetForColumn = 129;
                                                                        // The device type chooses the grid whose groups fill
                                                                        // bytes 11 to 14, and the row offset passed to
                                                                        // Data.CheckGroup: ListDataGrid[9] with 0,
                                                                        // ListDataGrid[5] with the key offset, or
                                                                        // ListDataGrid[4] with the relay offset.
                                                                        if (
                                                                            Data.GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                            TypeDeviceInputLineGMV2.Monoblock)
                                                                        {
                                                                            m_GridView = ListDataGrid[9];
                                                                        }
                                                                        else if (
                                                                            Data.GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                            TypeDeviceInputLineGMV2.EMIS3)
                                                                        {
                                                                            m_GridView = ListDataGrid[5];
                                                                            offsetForSH = State.usOffsetForShKeyGM;
                                                                        }
                                                                        else if (
                                                                            Data.GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                            TypeDeviceInputLineGMV2.OutRele)
                                                                        {
                                                                            m_GridView = ListDataGrid[4];
                                                                            offsetForSH = State.usOffsetForShReleayGM;
                                                                        }
                                                                        else if (
                                                                            Data.GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                            TypeDeviceInputLineGMV2.PortAccess)
                                                                        {
                                                                            // A PortAccess device uses ListDataGrid[7] with row
                                                                            // offset 8 and column base 130, replaces byte 9 with
                                                                            // 4 and puts the result of GetIndexAlarmShPortAccess
                                                                            // into byte 19.
                                                                            m_GridView = ListDataGrid[7];
                                                                            offsetForSH = 8;
                                                                            offsetForColumn = 130;
                                                                            buffer1[9] = 0x4;
                                                                            buffer1[19] =
                                                                                (byte)GetIndexAlarmShPortAccess();
                                                                        }
                                                                        else if (
                                                                            Data.GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                            TypeDeviceInputLineGMV2.GSM ||
                                                                            Data.GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                            TypeDeviceInputLineGMV2.BPO ||
                                                                            Data.GetTypeDeviceInputLine(State.nNumberSh -
                                                                                                        129) ==
                                                                            TypeDeviceInputLineGMV2.TermorRele)
                                                                        {
                                                                            // GSM, BPO and TermorRele devices have no groups;
                                                                            // bytes 11 to 14 are sent as 0.
                                                                            Stop = true;
                                                                        }

                                                                        if (!Stop)
                                                                        {
                                                                            Int32 iError = 0;

                                                                            strBits = Data.CheckGroup(m_GridView, 1,
                                                                                                      ref iError,
                                                                                                      offsetForColumn,
                                                                                                      offsetForSH);
                                                                            buffer1[11] =
                                                                                (Byte)
                                                                                Convert.ToInt32(strBits, 2);

                                                                            strBits = Data.CheckGroup(m_GridView, 2,
                                                                                                      ref iError,
                                                                                                      offsetForColumn,
                                                                                                      offsetForSH);
                                                                            buffer1[12] =
                                                                                (Byte)
                                                                                Convert.ToInt32(strBits, 2);

                                                                            strBits = Data.CheckGroup(m_GridView, 3,
                                                                                                      ref iError,
                                                                                                      offsetForColumn,
                                                                                                      offsetForSH);
                                                                            buffer1[13] =
                                                                                (Byte)
                                                                                Convert.ToInt32(strBits, 2);

                                                                            strBits = Data.CheckGroup(m_GridView, 4,
                                                                                                      ref iError,
                                                                                                      offsetForColumn,
                                                                                                      offsetForSH);
                                                                            buffer1[14] =
                                                                                (Byte)
                                                                                Convert.ToInt32(strBits, 2);
                                                                        }
                                                                        else
                                                                        {
                                                                            buffer1[11] = 0;
                                                                            buffer1[12] = 0;
                                                                            buffer1[13] = 0;
                                                                            buffer1[14] = 0;
                                                                        }
                                                                    }
                                                                        #endregion;

                                                                        #region SettingsPhone;

                                                                    else if (State.nNumberSh >= 200 &&
                                                                             State.nNumberSh < 208)
                                                                    {
                                                                        // Rows 200 to 207 send phone numbers from row 0 of
                                                                        // ListDataGrid[10], column nNumberSh - 200.
                                                                        DataGridView m_GridView = null;
                                                                        m_GridView = ListDataGrid[10];

                                                                        strBits = null;
                                                                        String mobileNumberTmp = null;
                                                                        Telefon telefon =
                                                                            m_GridView.Rows[0].Cells[
                                                                                State.nNumberSh - 200].
                                                                                Value as Telefon;
                                                                        // With no Telefon in the cell, bytes 7 to 22 stay
                                                                        // zero.
                                                                        if (telefon != null)
                                                                        {
                                                                            // The original text is kept in mobileNumberTmp and
                                                                            // put back after encoding, so the Telefon object
                                                                            // ends as it was; strBits is only scratch space
                                                                            // here.
                                                                            mobileNumberTmp = telefon.Number;
                                                                            // Each dash is removed from telefon.Number one at a
                                                                            // time, then its ASCII bytes are written from byte
                                                                            // 7. For example, "8-900-123" sends the seven bytes
                                                                            // of "8900123" in bytes 7 to 13.
                                                                            while (true)
                                                                            {
                                                                                int index = telefon.Number.IndexOf("-");
                                                                                if (index != -1)
                                                                                {
                                                                                    strBits = telefon.Number.Remove(index, 1);
                                                                                    telefon.Number = strBits;
                                                                                    continue;
                                                                                }
                                                                                break;
                                                                            }
                                                                            Byte[] numberBytes = Encoding.ASCII.GetBytes(telefon.Number);
                                                                            for (int i = 0; i < numberBytes.Length; i++)
                                                                            {
                                                                                buffer1[i + 7] = numberBytes[i];
                                                                            }
                                                                            telefon.Number = mobileNumberTmp;
                                                                        }
                                                                    }
                                                                        #endregion;

                                                                        #region SettingsControlSms;

                                                                    else if (State.nNumberSh >= 208 &&
                                                                             State.nNumberSh < 216)
                                                                    {
                                                                        // Rows 208 to 215 send control settings for column
                                                                        // nNumberSh - 208 of ListDataGrid[10]: byte 7 from
                                                                        // Data.GetSettngSMS with offset 35, and byte 8 from
                                                                        // Data.GetKanal for row 1.
                                                                        DataGridView m_GridView = null;
                                                                        m_GridView = ListDataGrid[10];

                                                                        Int32 offset = 35;
                                                                        strBits =
                                                                            Data.GetSettngSMS(m_eManualTypeDeviceGM,
                                                                                              m_GridView, offset,
                                                                                              State.nNumberSh - 208);
                                                                        buffer1[7] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits =
                                                                            Data.GetKanal(m_eManualTypeDeviceGM,
                                                                                          m_GridView, 1,
                                                                                          State.nNumberSh - 208);
                                                                        buffer1[8] =
                                                                            (Byte) Convert.ToInt32(strBits, 2);

                                                                        #region DdopFuncKanal0;

                                                                        buffer1[9] = 0;
                                                                        // On GM6 byte 19 carries one flag from row offset +
                                                                        // 7, that is row 42, as its top bit: true gives
                                                                        // "10000000", which is 128, and false gives 0.
                                                                        if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                        {
                                                                            String str = null;
                                                                            if ((bool)m_GridView.Rows[offset + 7].Cells[
                                                                                State.nNumberSh - 208].Value)
                                                                            {
                                                                                str += "1";
                                                                            }
                                                                            else
                                                                            {
                                                                                str += "0";
                                                                            }
                                                                            str += "0000000"; 
                                                                            buffer1[19] =
                                                                                (Byte) Convert.ToInt32(str, 2);
                                                                        }

                                                                        #endregion;

                                                                        #region SettingsResivePhone;

                                                                        // Two sets of four groups follow, both with column
                                                                        // base 208. The first uses row offset 5 and fills
                                                                        // bytes 11 to 14; the second uses row offset 42,
                                                                        // plus State.m_nOffsetCountSettingGSMV3 on GM6, and
                                                                        // fills bytes 15 to 18.
                                                                        offset = 208;
                                                                        Int32 index = 5;
                                                                        Int32 iError = 0;

                                                                        strBits = Data.CheckGroup(m_GridView, 1,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[11] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(m_GridView, 2,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[12] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(m_GridView, 3,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[13] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(m_GridView, 4,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[14] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        index = 42;
                                                                        if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                        {
                                                                            index += State.m_nOffsetCountSettingGSMV3;
                                                                        }

                                                                        // iError restarts at 0 for the second set.
                                                                        iError = 0;

                                                                        strBits = Data.CheckGroup(m_GridView, 1,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[15] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(m_GridView, 2,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[16] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(m_GridView, 3,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[17] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        strBits = Data.CheckGroup(m_GridView, 4,
                                                                                                  ref iError, offset,
                                                                                                  index);
                                                                        buffer1[18] = (Byte) Convert.ToInt32(strBits, 2);

                                                                        #endregion;
                                                                    }
                                                                        #endregion;

                                                                        #region Limit;

                                                                    else if (State.nNumberSh == 216)
                                                                    {
                                                                        // Row 216 is the limit row of ListDataGrid[11]. Row
                                                                        // 1 goes through Data.ConvertLimitTextToByte into
                                                                        // bytes 7 and 8 as low and higt, and an empty cell
                                                                        // counts as "0".
                                                                        DataGridView m_GridView = null;
                                                                        m_GridView = ListDataGrid[11];

                                                                        ItemsLog lShortFormat;
                                                                        if (m_GridView.Rows[1].Cells[0].Value == null)
                                                                        {
                                                                            lShortFormat = Data.ConvertLimitTextToByte("0");
                                                                        }
                                                                        else
                                                                        {
                                                                            lShortFormat = Data.ConvertLimitTextToByte(
                                                                                m_GridView.Rows[1].Cells[0].Value.ToString());
                                                                        }

                                                                        buffer1[7] = (Byte)lShortFormat.low;
                                                                        buffer1[8] = (Byte)lShortFormat.higt;

                                                                        #region PoltextDlyaSms;

                                                                        // Row 0 of the same grid is encoded in code page
                                                                        // 1251 and copied from byte 9 onward.
                                                                        if (m_GridView.Rows[0].Cells[0].Value != null)
                                                                        {
                                                                            Byte[] textBytes = Encoding.GetEncoding(1251).GetBytes(m_GridView.Rows[0].Cells[0].Value.ToString());

                                                                            for (int i = 0; i < textBytes.Length; i++)
                                                                            {
                                                                                buffer1[i + 9] = textBytes[i];
                                                                            }
                                                                        }
                                                                        #endregion;

                                                                        #region SbrosKolichVsehSms;

                                                                        // On GM6 row 2 goes to byte 11 as a decimal number;
                                                                        // an empty cell is first set to 0 in the grid.
                                                                        if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                        {
                                                                            if (String.IsNullOrEmpty(Convert.ToString(m_GridView.Rows[2].Cells[0].Value)))
                                                                            {
                                                                                m_GridView.Rows[2].Cells[0].Value = 0;
                                                                            }

                                                                            buffer1[11] = (Byte)Convert.ToInt32(m_GridView.Rows[2].Cells[0].Value.ToString().Trim(), 10);
                                                                        }
                                                                        #endregion;
                                                                    }
                                                                        #endregion;

                                                                        #region SpecialSms;

                                                                    else if (State.nNumberSh >= 217 && State.nNumberSh < 248)
                                                                    {
                                                                        // Rows 217 to 247 send texts in code page 1251 from
                                                                        // byte 7, taken from ListDataGrid[13] on GM6 and
                                                                        // from ListDataGrid[11] otherwise.
                                                                        DataGridView GridView = null;
                                                                        if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                        {
                                                                            GridView = ListDataGrid[13];
                                                                        }
                                                                        else
                                                                        {
                                                                            GridView = ListDataGrid[11];
                                                                        }

                                                                        Int32 offsetSmsSpec = 0;
                                                                        if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                        {
                                                                            offsetSmsSpec = -2;
                                                                        }

                                                                        // The grid row is nNumberSh - 215, shifted by -2 on
                                                                        // GM6: row 217 reads grid row 2, or row 0 on GM6. An
                                                                        // empty cell leaves zeros.
                                                                        if (GridView.Rows[State.nNumberSh + offsetSmsSpec - 215].Cells[0].Value != null)
                                                                        {
                                                                            Byte[] textBytes = Encoding.GetEncoding(1251).GetBytes(
                                                                                GridView.Rows[State.nNumberSh + offsetSmsSpec -
                                                                                              215].Cells[0].Value.ToString());

                                                                            for (int i = 0; i < textBytes.Length; i++)
                                                                            {
                                                                                buffer1[i + 7] = textBytes[i];
                                                                            }
                                                                        }
                                                                    }
                                                                        #endregion


                                                                    else
                                                                    {
                                                                        // Rows matching no branch send zeros in bytes 10 to
                                                                        // 14.
                                                                        buffer1[10] = 0;
                                                                        buffer1[11] = 0;
                                                                        buffer1[12] = 0;
                                                                        buffer1[13] = 0;
                                                                        buffer1[14] = 0;
                                                                    }
                                                                        #endregion;

                                                                    Data.UpdateText(ReadConfig.label1, status,
                                                                                    TypWindows.Generalplus);

                                                                    // After each row the save pauses: bSaveConfig goes
                                                                    // off and bSaveConfigDelay on, so the idle branch
                                                                    // releases the next row once lCounter exceeds 500.
                                                                    State.bSaveConfigDelay = true;
                                                                    State.bSaveConfig = false;

                                                                    buffer1[23] = (Byte) Data.GetCrc(buffer1);
                                                                    if (serialPort1.IsOpen)
                                                                    {
                                                                        serialPort1.Write(buffer1, 0, buffer1.Length);
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Sends the 7-byte frame prepared by
                                                        // SetDefaultReset, with the counter in byte 3 and
                                                        // the checksum in byte 6, on each accepted data
                                                        // frame while either flag is set. bDefaultConfig is
                                                        // cleared after one send.
                                                        if (State.bDefaultConfig || State.bResstDevice)
                                                        {
                                                            if (bData)
                                                            {
                                                                Byte[] buffer1 = new byte[7];
                                                                SetDefaultReset(ref buffer1);

                                                                buffer1[3] = (Byte) Data.IncCounter(Port.ArrayOk[3]);
                                                                buffer1[6] = (Byte) Data.GetCrc(buffer1);
                                                                if (serialPort1.IsOpen)
                                                                {
                                                                    serialPort1.Write(buffer1, 0, buffer1.Length);
                                                                }
                                                                // For a reset, the label shows lShowRecord with the
                                                                // Reboot kind and the dialog is marked correct.
                                                                if (State.bResstDevice)
                                                                {
                                                                    Data.UpdateText(ReadConfig.label1,
                                                                                    State.lShowRecord.ToString(),
                                                                                    TypWindows.Reboot);

                                                                    Control.DialogForm(ReadConfig, StatusDialog.Correct, "",
                                                                                       ReadConfig.button1);
                                                                }
                                                                // bResstDevice is cleared by counting sends in
                                                                // nSaveOldStateIndexSensor125, which the end of the
                                                                // key save sets to 0. Grib counts 1, 2, 3 and stops
                                                                // after the third send, sleeping 100 ms each time;
                                                                // Standard stops after the second.
                                                                if (TypeProgramm.Grib ==
                                                                    CSettingProgramm.GetTypeProgram() &&
                                                                    State.bResstDevice)
                                                                {
                                                                    State.nSaveOldStateIndexSensor125++;
                                                                    if (State.nSaveOldStateIndexSensor125 > 2)
                                                                    {
                                                                        State.bResstDevice = false;
                                                                    }
                                                                    Thread.Sleep(100);
                                                                }
                                                                if (CSettingProgramm.GetTypeProgram() ==
                                                                    TypeProgramm.Standard && State.bResstDevice)
                                                                {
                                                                    State.nSaveOldStateIndexSensor125++;
                                                                    if (State.nSaveOldStateIndexSensor125 > 1)
                                                                    {
                                                                        State.bResstDevice = false;
                                                                    }
                                                                }
                                                                State.bDefaultConfig = false;
                                                            }
                                                        }

                                                        // Requests system information with the
                                                        // SetDefaultReset frame, with byte 1 copied from
                                                        // Port.ArrayOk[1] and byte 3 left as SetDefaultReset
                                                        // set it. On GM6 the flag is then switched to its
                                                        // idle delay.
                                                        if (State.bGetInfoSystem)
                                                        {
                                                            if (bData)
                                                            {
                                                                Byte[] buffer1 = new byte[7];
                                                                SetDefaultReset(ref buffer1);

                                                                buffer1[1] = Port.ArrayOk[1];
                                                                buffer1[6] = (Byte) Data.GetCrc(buffer1);
                                                                if (serialPort1.IsOpen)
                                                                {
                                                                    serialPort1.Write(buffer1, 0, buffer1.Length);
                                                                }

                                                                if (m_eManualTypeDeviceGM == TypeDeviceGM.GM6)
                                                                {
                                                                    State.bGetInfoSystem = false;
                                                                    State.bGetInfoSystemDelay = true;
                                                                    lCounter = 0;
                                                                }
                                                            }
                                                        }
                                                        // A handled frame is removed by its full size,
                                                        // length + 6, and the continue starts the next pass
                                                        // over whatever follows it.
                                                        if (ReadInfo.Count > 0)
                                                        {
                                                            ReadInfo.RemoveRange(0, length + 6);
                                                        }
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        // Incomplete frame: the loop stops, and the bytes
                                                        // stay in ReadInfo until the next event appends the
                                                        // rest.
                                                        m_bNextFrame = false;
                                                    }
                                                }
                                                else
                                                {
                                                    m_bNextFrame = false;
                                                }
                                            }
                                            else
                                            {
                                                // Fewer than five bytes: byte 4 is not there yet, so
                                                // the loop waits.
                                                m_bNextFrame = false;
                                            }
                                        }
                                        else
                                        {
                                            // Realignment when byte 2 is not 0. A 170 at index 2
                                            // may start a frame, so only two bytes are dropped to
                                            // make it the head; otherwise three go. The loop then
                                            // stops even if complete frames follow, and they wait
                                            // for the next event. Example: 170, 50, 170, 50, 0
                                            // keeps the second 170 at the head.
                                            if (ReadInfo[2] == 170)
                                            {
                                                ReadInfo.RemoveRange(0, 2);
                                            }
                                            else if (ReadInfo[2] != 0)
                                            {
                                                ReadInfo.RemoveRange(0, 3);
                                            }
                                            m_bNextFrame = false;
                                        }
                                    }
                                    else
                                    {
                                        // Only two bytes: byte 2 is not there yet.
                                        m_bNextFrame = false;
                                    }
                                }
                                else
                                {
                                    // Byte 1 is neither 50 nor 255. With six or more bytes, the
                                    // frame is skipped by its own length, or the whole buffer is
                                    // cleared when it is not complete yet, and the loop goes on.
                                    // With fewer than six bytes it waits.
                                    if (ReadInfo.Count >= 6)
                                    {
                                        length = ReadInfo[4];
                                        if (ReadInfo.Count >= 6 + length)
                                        {
                                            ReadInfo.RemoveRange(0, length + 6);
                                        }
                                        else
                                        {
                                            ReadInfo.Clear();
                                        }
                                    }
                                    else
                                    {
                                        m_bNextFrame = false;
                                    }
                                }
                            }
                            else
                            {
                                // Only the 170 is there; wait for byte 1.
                                m_bNextFrame = false;
                            }
                        }
                        else
                        {
                            // A head byte other than 170 is dropped, and the loop tries again from
                            // the next byte.
                            if (ReadInfo.Count > 0)
                            {
                                ReadInfo.RemoveAt(0);
                            }
                            else
                            {
                                m_bNextFrame = false;
                            }
                        }
                    }
                    else
                    {
                        // Empty buffer: nothing is left to handle.
                        m_bNextFrame = false;
                    }
                } while (m_bNextFrame);
            }
            catch (Exception p_oException)
            {
                // The exception goes to the error file and the handler returns; ReadInfo keeps
                // whatever it held when the exception was thrown.
                CError.WriteErrorFile(p_oException);
            }
        }

    }
}
